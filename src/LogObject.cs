using System;

/// <summary>
/// One logged event, as WELVEVELData keeps and writes it to JSON.
/// </summary>
[Serializable]
public class LogObject {
	public string sessionID;
	public string userName;
	public string timeStamp;
	public string eventName;
	public string eventData;
	public string EFModule; // the scene the event happened in
}
