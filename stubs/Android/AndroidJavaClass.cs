// Stands in for the device-plugin bridge: AndroidJavaClass, whose static "instance" gives the plug-in object of the known Java classes (a recording object for the others).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		// The plug-in stand-ins, by Java class name without its package.
		static readonly Dictionary<string, AndroidJavaObject> s_instances = new Dictionary<string, AndroidJavaObject>()
		{
			{ "GCAdMobAndroid", new AndroidJavaObject(new AdMobAndroidPlugin()) },
			{ "GCAppLovinAndroid", new AndroidJavaObject(new AppLovinAndroidPlugin()) },
			{ "GCChartboostAndroid", new AndroidJavaObject(new ChartboostAndroidPlugin()) },
			{ "GCMoPubAndroid", new AndroidJavaObject(new MoPubAndroidPlugin()) },
		};

		readonly string m_class_name;

		public AndroidJavaClass(string className) : base(null)
		{
			m_class_name = className.Substring(className.LastIndexOf('.') + 1);
		}

		protected override object invoke(string method_name, object[] args)
		{
			if (method_name != "instance")
			{
				return base.invoke(method_name, args);
			}
			if (!s_instances.TryGetValue(m_class_name, out AndroidJavaObject instance))
			{
				instance = new AndroidJavaObject(null);
				s_instances[m_class_name] = instance;
			}
			return instance;
		}
	}
}
