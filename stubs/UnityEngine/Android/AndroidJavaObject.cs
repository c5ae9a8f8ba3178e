// Stand-in for UnityEngine (Unity engine): AndroidJavaObject, the Java bridge, answered by this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
	// The device is this machine: what it can tell (its clock, its language and country, the running
	// activity) it answers; any other Java call does nothing and gives back the default value.
	public class AndroidJavaObject : IDisposable
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();

		protected string m_className;

		// What the game asked of the device's Java side, in order ("class.method(arg,arg)"), to read back
		public static readonly List<string> Calls = new List<string>();

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Record(methodName, args);
			Answer(methodName);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return As<ReturnType>(Answer(methodName));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Record(methodName, args);
			Answer(methodName);
		}

		void Record(string methodName, object[] args)
		{
			Calls.Add(m_className + "." + methodName + "(" + string.Join(",", args) + ")");
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return As<ReturnType>(Answer(methodName));
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return As<FieldType>(Answer(fieldName));
		}

		public void Dispose()
		{
		}

		static T As<T>(object value)
		{
			return value is T ? (T)value : default(T);
		}

		static object Answer(string name)
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			switch (name)
			{
				case "getCpuTime":
					return s_clock.Elapsed.TotalSeconds;
				case "getLanguage":
					return culture.Name.Length == 0 ? "" : culture.TwoLetterISOLanguageName;
				case "getCountry":
					return culture.Name.Contains("-") ? new RegionInfo(culture.Name).TwoLetterISORegionName : "";
				case "currentActivity":
					return new AndroidJavaObject("android.app.Activity");
				case "DoBilling":
					// No SMS billing here: the billing plug-in reports to the game that the payment failed
					foreach (Transform root in Object.FindObjectsOfType<Transform>())
					{
						if (root.parent == null)
						{
							root.gameObject.BroadcastMessage("OnTianhuiPayResult", "fail", SendMessageOptions.DontRequireReceiver);
						}
					}
					return null;
			}
			return null;
		}
	}
}
