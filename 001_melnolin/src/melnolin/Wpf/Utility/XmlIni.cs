/*
 * Settings file (.xmlini) of the editors: a root element, a child element per section and in it a
 * child element per key, whose text is the value. Values are written and read back through the
 * TypeConverter of their type in the invariant culture, and every write saves the file at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace melnolin.Wpf.Utility
{
	public class XmlIni
	{
		#region Variables Declaration
		private string FFileName;
		private XDocument FDocument;
		#endregion

		#region Constructor and Destructor
		/// <summary>
		/// A relative name is taken as given; a missing file reads as empty.
		/// </summary>
		public XmlIni(string fileName)
		{
			FFileName = fileName;
			FDocument = File.Exists(fileName) ? XDocument.Load(fileName) : new XDocument(new XElement("XmlIni"));
		}
		#endregion

		#region Methods
		/// <summary>
		/// The stored text converted to the type of defaultValue, or defaultValue when the key is missing.
		/// </summary>
		public T ReadValue<T>(string section, string key, T defaultValue)
		{
			XElement element = FDocument.Root.Element(section)?.Element(key);
			if (element == null)
				return defaultValue;
			return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(element.Value);
		}

		public void WriteValue(string section, string key, object value)
		{
			XElement sectionElement = FDocument.Root.Element(section);
			if (sectionElement == null)
			{
				sectionElement = new XElement(section);
				FDocument.Root.Add(sectionElement);
			}
			sectionElement.SetElementValue(key, TypeDescriptor.GetConverter(value).ConvertToInvariantString(value));
			FDocument.Save(FFileName);
		}

		/// <summary>
		/// The section's key names in file order; empty when there is no such section.
		/// </summary>
		public List<string> ReadKeys(string section)
		{
			XElement sectionElement = FDocument.Root.Element(section);
			if (sectionElement == null)
				return new List<string>();
			return sectionElement.Elements().Select(element => element.Name.LocalName).ToList();
		}

		public void SetFormPositionAndSize(Window window, string section, string key, double left, double top, double width, double height)
		{
			Rect bounds = ReadValue(section, key, new Rect(left, top, width, height));
			window.Left = bounds.Left;
			window.Top = bounds.Top;
			window.Width = bounds.Width;
			window.Height = bounds.Height;
		}

		public void WriteFormPositionAndSize(Window window, string section, string key)
		{
			WriteValue(section, key, new Rect(window.Left, window.Top, window.Width, window.Height));
		}
		#endregion
	}
}
