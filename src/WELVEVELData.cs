/*
 * Singleton event logger for a session. Awake registers the instance, copies the comma escape
 * string to the static field, and sets up the lists and a default machine ID. Log refuses to
 * record until sessionIDSet is true. It then keeps a LogObject in memory and appends one
 * comma-separated line to _logDump, which GetWebLog returns and NukeWebLog clears. Update
 * refreshes timeStamp and fires registered pulse events at their intervals. Timestamps are UTC
 * fields joined without zero padding.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;


using System.IO;

using Newtonsoft.Json;

public class WELVEVELData : MonoBehaviour
{

	public static WELVEVELData instance;
	public string machineID;
	public string sessionID; 
	public static DateTime customEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	public string timeStamp;
	public string _logDump;
	private List<LogObject> myLogs;
	public string _commaEscapeString = "‚";
	/// <summary>
	/// Copied from the inspector field in Awake so the static EncodeCSV and DecodeCSV can read it;
	/// it stays unset until then.
	/// </summary>
	public static string commaEscapeString;
	public bool sessionIDSet;
	
	public ArrayList loggedPulses;
	
	private JsonSerializer _JSONSerializer = new JsonSerializer();
	
	void Awake()
	{
		instance = this;
		commaEscapeString = _commaEscapeString;
		loggedPulses = new ArrayList();
		myLogs = new List<LogObject>();
		// An ID set in the inspector is kept; only an empty one falls back to the device
		// identifier.
		if(machineID == null || machineID == string.Empty)
		{
			machineID = SystemInfo.deviceUniqueIdentifier;
		}
	}
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	public string GetWebLog()
	{
		return _logDump;
	}
	
	public void NukeWebLog()
	{
		_logDump = string.Empty;
	}
	
	[Serializable]
	public class LoggedPulse{
		public string eventName;
		public string eventDataCallbackFunction;
		public float timeBetweenPulses;
		public float lastPulse;
	}

	// Update is called once per frame
	//Just using this to give the data a timestamp in the background constantly for log readouts.
	void Update()
	{
		// Nothing, pulses included, runs until a session ID has been marked set.
		if(sessionID == null || !sessionIDSet)
			return;
		timeStamp = GetTimeStamp();


		//Check any pulses
		foreach(LoggedPulse lp in loggedPulses)
		{
			if((Time.time - lp.lastPulse) > lp.timeBetweenPulses)
			{
				string pulseData = string.Empty;
				// lastPulse moves to the frame that fired, not to the due time. With interval 1
				// and frames at 0.9 and 1.05, the pulse fires at 1.05 and next after 2.05.
				lp.lastPulse = Time.time;

				Log (lp.eventName, pulseData);
			}
		}
	}

	public bool Log(string eventName, string eventData)
	{
		// The user name is the literal string "null".
		return Log("null", eventName, eventData);
	}
	
	private void LogJSON(List<LogObject> _logObjects)
	{
		StreamWriter _sWriter = new StreamWriter(Application.persistentDataPath + "/test.json");
		JsonTextWriter _jWriter = new JsonTextWriter(_sWriter);
		_JSONSerializer.Serialize(_jWriter, _logObjects);
		_jWriter.Close();
		_sWriter.Close();
	}

	public bool Log(string userName, string eventName, string eventData)
	{
		if(!sessionIDSet)
		{
			Debug.LogError("ERROR: TRYING TO LOG, BUT NO SESSION ID SET.");
			return false;
		}

		LogObject lo = new LogObject();
		lo.sessionID = sessionID;
		lo.userName = userName;
		// The timestamp is read again for the CSV line, so the two values can differ by a
		// millisecond.
		lo.timeStamp = GetTimeStamp();
		lo.eventData = eventData;
		lo.eventName = eventName;
		lo.EFModule = Application.loadedLevelName;
		myLogs.Add(lo);

		// Field order is sessionID, user, time, event, data, level. sessionID is not escaped, and
		// a null user, event or data throws inside EncodeCSV.
		string myLogData = string.Empty;
		myLogData += sessionID + ",";
		myLogData += EncodeCSV(userName) + ",";
		myLogData += GetTimeStamp() + ",";
		myLogData += EncodeCSV(eventName) + ",";
		myLogData += EncodeCSV(eventData) + ",";
		myLogData += EncodeCSV(Application.loadedLevelName);
		myLogData += System.Environment.NewLine;
		_logDump += myLogData;
		return true;
	}

	public string GetFileTimeStamp()
	{
		DateTime now = DateTime.UtcNow;
		string stamp = string.Empty;
		stamp += now.Year;
		stamp += "_";
		stamp += now.Month;
		stamp += "_";
		stamp += now.Day;
		stamp += "_";
		stamp += now.Hour;
		stamp += "_";
		stamp += now.Minute;
		stamp += "_";
		stamp += now.Second;
		stamp += "_";
		stamp += now.Millisecond;
		return stamp;
	}
	
	public static string EncodeCSV(string data)
	{
		// DecodeCSV reverses this only if the input held no escape string to begin with.
		data = data.Replace(",", commaEscapeString);
		
		return data;
	}
	
	public static string DecodeCSV(string data)
	{
		data = data.Replace(commaEscapeString, ",");
		
		return data;
	}

	public void CreateFile()
	{
		if(!Directory.Exists("C:/WELVEVELData/"))
		{
			Directory.CreateDirectory("C:/WELVEVELData/");
		}
		if(!Directory.Exists("C:/WELVEVELData/ElectricFields/"))
		{
			Directory.CreateDirectory("C:/WELVEVELData/ElectricFields/");
		}

		// An existing file for the session is left untouched.
		if(!File.Exists("C:/WELVEVELData/ElectricFields/" + sessionID + ".csv"))
		{
			File.WriteAllText("C:/WELVEVELData/ElectricFields/" + sessionID + ".csv", string.Empty);
		}
	}

	public static string GenerateGUID()
	{
		// Two calls in the same millisecond on one machine return the same ID.
		return WELVEVELData.GetTimeStamp() + "." + WELVEVELData.instance.machineID;
	}

	public static string GetTimeStamp()
	{
		return GetTimeStamp (DateTime.UtcNow);
	}
	
	/// <summary>
	/// Fields are not padded, so 10:05:07 gives "10.5.7".
	/// </summary>
	public static string GetTimeStamp(DateTime time)
	{
		string stamp = string.Empty;
		stamp += time.Year;
		stamp += ".";
		stamp += time.Month;
		stamp += ".";
		stamp += time.Day;
		stamp += ".";
		stamp += time.Hour;
		stamp += ".";
		stamp += time.Minute;
		stamp += ".";
		stamp += time.Second;
		stamp += ".";
		stamp += time.Millisecond;
		return stamp;
	}
	

	
	public static DateTime ConvertFromEpochTimestamp(long timestamp)
	{
		// Takes seconds, while ConvertToEpochTimestamp returns whole milliseconds.
		return customEpoch.AddSeconds(timestamp);
	}
	
	public static double ConvertToEpochTimestamp(DateTime date)
	{
		return Math.Floor((date.ToUniversalTime() - customEpoch).TotalMilliseconds);
	}
	
	public void AddPulse(string eventName){
		AddPulse(eventName, null, 1.0f);
	}
	
	public void AddPulse(string eventName, string eventDataCallbackFunction){
		AddPulse(eventName, eventDataCallbackFunction, 1.0f);
	}
	
	public void AddPulse(string eventName, int timeBetweenPulses)
	{
		AddPulse(eventName, null, timeBetweenPulses);
	}
	
	/// <summary>
	/// The first pulse comes one interval after registration, since lastPulse starts at the current
	/// time; the overloads without an interval use 1 second.
	/// </summary>
	public void AddPulse(string eventName, string eventDataCallbackFunction, float timeBetweenPulses)
	{
		LoggedPulse lp = new LoggedPulse();
		lp.eventName = eventName;
		lp.eventDataCallbackFunction = eventDataCallbackFunction;
		lp.lastPulse = Time.time;
		lp.timeBetweenPulses = timeBetweenPulses;
		loggedPulses.Add(lp);
	}
	
	public void RemovePulse(string eventName)
	{
		// Walking backwards keeps RemoveAt from skipping entries, so every pulse with that name is
		// removed.
		for(int i = loggedPulses.Count - 1; i >= 0; i--)
		{
			LoggedPulse lp = (LoggedPulse) loggedPulses[i];
			if(lp.eventName == eventName)
				loggedPulses.RemoveAt(i);
		}
	}

}
