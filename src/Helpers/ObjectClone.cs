using System;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;


namespace iService.Helpers
{
	public static class ObjectClone
	{
		/// <summary>
		/// Clones a given object 
		/// </summary>
		/// <param name="originalObject"> Object to be cloned </param>
		/// <returns> The cloned object </returns>
		public static T CreateNewClone<T>(T originalObject) where T : new()
		{
			//Create a new instance of the object
			var returnObj = new T();

			PropertyInfo[] properties = typeof(T).GetProperties();

			//Go thru all the properties in the object
			foreach (PropertyInfo pi in properties)
			{
				// A property with no setter makes SetValue throw.
				if (!pi.CanWrite || pi.GetIndexParameters().Length > 0)
					continue;
				pi.SetValue( returnObj, GetPropValue(originalObject, pi.Name) );
			}

			//return the new object
			return returnObj;
		}

		/// <summary>
		/// Creates a deep copy of an obejct
		/// </summary>
		/// <param name="obj"> The object to be copied </param>
		/// <returns> A deep copy of the object </returns>
		public static T CreateDeepCopy<T>(T obj)
		{
			using (MemoryStream memStream = new MemoryStream())
			{
				XmlSerializer serializer = new XmlSerializer(obj.GetType());
				serializer.Serialize(memStream, obj);
				memStream.Seek(0, SeekOrigin.Begin);

                return (T)serializer.Deserialize(memStream);
			}
		}

		/// <summary>
		/// Retrieves an objects property information based on the property name
		/// </summary>
		/// <param name="src"> Object whose properties are retrieved </param>
		/// <param name="propName"> Property to retrieve </param>
		/// <returns> The property requested </returns>
		private static object GetPropValue(object src, string propName)
		{
			// Looks the property up on the runtime type, which may be more derived than T; returns
			// null if the name is absent.
			return src.GetType().GetRuntimeProperty(propName)?.GetValue(src, null);
		}

    }
}
