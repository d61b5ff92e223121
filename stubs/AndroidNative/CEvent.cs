// Stand-in for the Android Native plugin's CEvent: the event a dispatcher hands to its Action<CEvent> listeners.
public class CEvent
{
	public object data { get; private set; }

	public CEvent(object data)
	{
		this.data = data;
	}
}
