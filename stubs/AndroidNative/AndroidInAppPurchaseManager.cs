// Stand-in for the Android Native plugin's Google Play billing (AndroidInAppPurchaseManager, its inventory and BillingResult). It answers unpaid: only a test's own call makes a purchase pay or cancel, or gives a product its price (none otherwise).
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
	public int response { get; private set; }
	public string message { get; private set; }
	public AndroidPurchase purchase { get; private set; }
	public bool isSuccess { get { return response == AndroidInAppPurchaseManager.RESPONSE_OK; } }

	public BillingResult(int response, string message, AndroidPurchase purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}
}

public class AndroidProduct
{
	public string SKU;
	public string price;
}

public class AndroidPurchase
{
	public string SKU;
}

public class AndroidInventory
{
	public List<AndroidProduct> products = new List<AndroidProduct>();
	public List<AndroidPurchase> purchases = new List<AndroidPurchase>();

	public bool IsProductPurchased(string SKU)
	{
		return purchases.Exists(p => p.SKU == SKU);
	}
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
	public const int RESPONSE_OK = 0;
	public const int RESPONSE_USER_CANCELLED = -1005;
	public const int RESPONSE_SERVICE_UNAVAILABLE = 2;
	public const int RESPONSE_BILLING_UNAVAILABLE = 3;
	public const int RESPONSE_ITEM_UNAVAILABLE = 4;
	public const int RESPONSE_NOT_PAID = 6;
	public const int RESPONSE_ITEM_ALREADY_OWNED = 7;
	public const int RESPONSE_ITEM_NOT_OWNED = 8;

	private enum Outcome { Fail, Pay, Cancel }

	public AndroidInventory inventory = new AndroidInventory();

	private List<string> _skus = new List<string>();
	private Dictionary<string, string> _prices = new Dictionary<string, string>();
	private bool _isConnected;
	private Outcome _nextPurchase = Outcome.Fail;

	public void addProduct(string SKU)
	{
		if (!_skus.Contains(SKU))
			_skus.Add(SKU);
	}

	public void loadStore(string publicKey)
	{
		// The public key is ignored, and setup always succeeds on the next frame, whereas real
		// Google Play billing can fail to set up.
		NextFrame(() =>
		{
			_isConnected = true;
			dispatch("on_billing_setup_finished", new BillingResult(RESPONSE_OK, "Setup successful."));
		});
	}

	public void retrieveProducDetails()
	{
		NextFrame(() =>
		{
			BillingResult result;
			if (!_isConnected)
				result = new BillingResult(RESPONSE_BILLING_UNAVAILABLE, "Billing is not set up.");
			else if (Application.internetReachability == NetworkReachability.NotReachable)
				result = new BillingResult(RESPONSE_SERVICE_UNAVAILABLE, "The store can not be reached.");
			else
			{
				// Every added SKU gets a product here, whereas the real store returns details only
				// for SKUs it knows.
				inventory.products.Clear();
				foreach (string sku in _skus)
					inventory.products.Add(new AndroidProduct { SKU = sku, price = _prices.ContainsKey(sku) ? _prices[sku] : string.Empty });
				result = new BillingResult(RESPONSE_OK, "Inventory refresh successful.");
			}
			dispatch("on_retrieve_produc_finished", result);
		});
	}

	public void purchase(string SKU)
	{
		NextFrame(() =>
		{
			Outcome outcome = _nextPurchase;
			_nextPurchase = Outcome.Fail;

			BillingResult result;
			if (!_isConnected)
				result = new BillingResult(RESPONSE_BILLING_UNAVAILABLE, "Billing is not set up.");
			else if (!_skus.Contains(SKU))
				result = new BillingResult(RESPONSE_ITEM_UNAVAILABLE, "Item unavailable: " + SKU);
			else if (inventory.IsProductPurchased(SKU))
				result = new BillingResult(RESPONSE_ITEM_ALREADY_OWNED, "Item already owned: " + SKU);
			else if (outcome == Outcome.Cancel)
				result = new BillingResult(RESPONSE_USER_CANCELLED, "User cancelled.");
			else if (outcome == Outcome.Pay)
			{
				AndroidPurchase bought = new AndroidPurchase { SKU = SKU };
				inventory.purchases.Add(bought);
				result = new BillingResult(RESPONSE_OK, "Success.", bought);
			}
			else
				result = new BillingResult(RESPONSE_NOT_PAID, "Not paid: the billing stand-in takes no payment.");
			dispatch("on_product_purchased", result);
		});
	}

	public void consume(string SKU)
	{
		NextFrame(() =>
		{
			AndroidPurchase owned = inventory.purchases.Find(p => p.SKU == SKU);
			BillingResult result;
			if (!_isConnected)
				result = new BillingResult(RESPONSE_BILLING_UNAVAILABLE, "Billing is not set up.");
			else if (owned == null)
				result = new BillingResult(RESPONSE_ITEM_NOT_OWNED, "Item not owned: " + SKU);
			else
			{
				inventory.purchases.Remove(owned);
				result = new BillingResult(RESPONSE_OK, "Successful consume of sku " + SKU, owned);
			}
			dispatch("on_product_consumed", result);
		});
	}

	// test controls
	public void TestPayNextPurchase()
	{
		_nextPurchase = Outcome.Pay;
	}

	public void TestCancelNextPurchase()
	{
		_nextPurchase = Outcome.Cancel;
	}

	public void TestSetStorePrice(string SKU, string price)
	{
		_prices[SKU] = price;
	}
}
