// Stand-in for the Android Native plugin's CEvent: the event a dispatcher hands to its Action<CEvent> listeners.
public class CEvent
{
	public string name { get; private set; }
	public object data { get; private set; }

	public CEvent(string name, object data)
	{
		this.name = name;
		this.data = data;
	}
}
