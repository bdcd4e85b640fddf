// Stand-in for the Unity engine (UnityEngine): the Android Java bridge. There is no Java here: each call is recorded
// and answers default(T), except that a call for an object gives a new bridge object of the same class (so the plugins'
// singletons exist) and java.util.Locale answers from this machine's UI culture.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>
		/// Stand-in only (Unity has no such list): every construction and call in order, as "new class(args)",
		/// "class.method(args)", for tests to read or clear.
		/// </summary>
		public static readonly List<string> CallLog = new List<string>();

		readonly string _ClassName;
		/// <summary>How the call log names this object as an argument: a static field's object as "class.FIELD".</summary>
		string _Name;

		public AndroidJavaObject(string className, params object[] args) : this(className)
		{
			CallLog.Add("new " + className + "(" + Join(args) + ")");
		}

		private protected AndroidJavaObject(string className) { _ClassName = _Name = className; }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args, typeof(void)); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args, typeof(ReturnType));
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, typeof(void)); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args, typeof(ReturnType));

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			CallLog.Add(_ClassName + "." + fieldName);
			if (typeof(FieldType) != typeof(AndroidJavaObject)) return default(FieldType);
			return (FieldType)(object)new AndroidJavaObject(_ClassName) { _Name = _ClassName + "." + fieldName };
		}

		public void Dispose() { }

		object Invoke(string methodName, object[] args, Type returnType)
		{
			CallLog.Add(_ClassName + "." + methodName + "(" + Join(args) + ")");
			if (_ClassName == "java.util.Locale" && returnType == typeof(string))
			{
				// The invariant culture (no culture set) answers as en_US.
				CultureInfo culture = CultureInfo.CurrentUICulture;
				CultureInfo neutral = culture.IsNeutralCulture ? culture : culture.Parent;
				bool invariant = culture.Name.Length == 0;
				string[] parts = culture.Name.Split('-');
				string language = invariant ? "en" : neutral.TwoLetterISOLanguageName;
				string country = invariant ? "US" : parts.Length > 1 ? parts[parts.Length - 1] : "";
				switch (methodName)
				{
					case "getLanguage": return language;
					case "getCountry": return country;
					// Java names the language in the default locale's own language, e.g. "English", "Deutsch",
					// or in the language of a locale it is given (the game gives only Locale.ENGLISH).
					case "getDisplayLanguage": return invariant ? "English" : args.Length > 0 ? neutral.EnglishName : neutral.NativeName;
					case "toString": return language + (country.Length > 0 ? "_" + country : "");
				}
			}
			if (returnType == typeof(AndroidJavaObject)) return new AndroidJavaObject(_ClassName);
			return returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
		}

		static string Join(object[] args)
		{
			if (args == null) return "";
			string[] texts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
				texts[i] = args[i] is AndroidJavaObject o ? o._Name : Convert.ToString(args[i], CultureInfo.InvariantCulture);
			return string.Join(", ", texts);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>A handle on a Java class (no object is made, so nothing is recorded until it is called).</summary>
		public AndroidJavaClass(string className) : base(className) { }
	}
}
