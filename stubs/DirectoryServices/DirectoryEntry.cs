// IIS stand-in: the members of System.DirectoryServices that webSetup calls on the IIS metabase
// ("IIS://localhost/w3svc" and below), for machines without IIS. The metabase is one XML file:
// the IIS_METABASE environment variable names it, else metabase.xml beside this assembly.
// An entry is an element named after its schema class with a Name attribute; its values are
// <Property Name="..." Type="Boolean|String|...">value</Property> children.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace System.DirectoryServices
{
	/// <summary>
	/// One entry of the metabase, addressed by its path below "IIS://host/".
	/// </summary>
	public class DirectoryEntry : IDisposable
	{
		static readonly object fileLock = new object();
		readonly string[] _path;
		string _class;
		PropertyCollection _properties;

		public DirectoryEntry(string path)
		{
			// "IIS://localhost/w3svc/1" gives w3svc, 1
			string rest = path.Substring(path.IndexOf("//") + 2);
			_path = rest.Substring(rest.IndexOf('/') + 1).Trim('/').Split('/');
		}

		DirectoryEntry(string[] path, string schemaClassName, XmlElement node)
		{
			_path = path;
			_class = schemaClassName;
			_properties = new PropertyCollection();
			if (node != null)
				ReadProperties(node);
		}

		public string Name
		{
			get { return _path[_path.Length - 1]; }
		}

		public string SchemaClassName
		{
			get { Bind(); return _class; }
		}

		public PropertyCollection Properties
		{
			get { Bind(); return _properties; }
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(this); }
		}

		/// <summary>
		/// AppCreate(inProcess) makes the entry an application; it is kept at CommitChanges.
		/// </summary>
		public object Invoke(string methodName, params object[] args)
		{
			if (methodName != "AppCreate")
				throw new NotSupportedException("The IIS stand-in has no method " + methodName);
			Properties["AppRoot"].Value = "/LM/" + string.Join("/", _path);
			Properties["AppIsolated"].Value = args.Length > 0 && (bool)args[0] ? 0 : 2;
			return null;
		}

		/// <summary>
		/// Writes this entry and its values to the metabase file; a new entry is added under its parent.
		/// </summary>
		public void CommitChanges()
		{
			Bind();
			lock (fileLock)
			{
				XmlDocument doc = Load();
				XmlElement node = Find(doc, _path, _path.Length);
				if (node == null)
				{
					XmlElement parent = Find(doc, _path, _path.Length - 1);
					if (parent == null)
						throw new COMException("The parent of " + string.Join("/", _path) + " does not exist in the metabase.");
					node = doc.CreateElement(_class);
					node.SetAttribute("Name", Name);
					parent.AppendChild(node);
				}
				foreach (XmlNode old in node.SelectNodes("Property"))
					node.RemoveChild(old);
				foreach (DictionaryEntry p in _properties)
				{
					foreach (object value in (PropertyValueCollection)p.Value)
					{
						if (value == null)
							continue;
						XmlElement prop = doc.CreateElement("Property");
						prop.SetAttribute("Name", (string)p.Key);
						prop.SetAttribute("Type", value.GetType().Name);
						prop.InnerText = Convert.ToString(value);
						node.AppendChild(prop);
					}
				}
				doc.Save(FileName);
			}
		}

		/// <summary>
		/// Drops the values read or set and not committed; a later use reads the metabase again.
		/// </summary>
		public void Dispose()
		{
			_properties = null;
		}

		internal IEnumerable ChildEntries()
		{
			ArrayList list = new ArrayList();
			lock (fileLock)
			{
				foreach (XmlElement child in Node().SelectNodes("*[not(self::Property)]"))
					list.Add(new DirectoryEntry(ChildPath(child.GetAttribute("Name")), child.Name, child));
			}
			return list;
		}

		internal DirectoryEntry NewChild(string name, string schemaClassName)
		{
			return new DirectoryEntry(ChildPath(name), schemaClassName, null);
		}

		string[] ChildPath(string name)
		{
			string[] path = new string[_path.Length + 1];
			_path.CopyTo(path, 0);
			path[_path.Length] = name;
			return path;
		}

		void Bind()
		{
			if (_properties != null)
				return;
			lock (fileLock)
			{
				XmlElement node = Node();
				_class = node.Name;
				_properties = new PropertyCollection();
				ReadProperties(node);
			}
		}

		/// <summary>
		/// This entry's element in the metabase file; the caller holds the lock.
		/// </summary>
		XmlElement Node()
		{
			XmlElement node = Find(Load(), _path, _path.Length);
			if (node == null)
				throw new COMException("Path " + string.Join("/", _path) + " not found in the metabase.");
			return node;
		}

		void ReadProperties(XmlElement node)
		{
			foreach (XmlElement prop in node.SelectNodes("Property"))
			{
				Type type = Type.GetType("System." + prop.GetAttribute("Type"));
				_properties[prop.GetAttribute("Name")].Add(Convert.ChangeType(prop.InnerText, type));
			}
		}

		static string FileName
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("IIS_METABASE");
				if (string.IsNullOrEmpty(file))
					file = Path.Combine(Path.GetDirectoryName(typeof(DirectoryEntry).Assembly.Location), "metabase.xml");
				return file;
			}
		}

		static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(FileName);
			return doc;
		}

		/// <summary>
		/// The element at the first count names of path; names match in any case, as in IIS.
		/// </summary>
		static XmlElement Find(XmlDocument doc, string[] path, int count)
		{
			XmlElement node = doc.DocumentElement;
			if (count == 0 || !Same(node.GetAttribute("Name"), path[0]))
				return null;
			for (int i = 1; i < count && node != null; i++)
			{
				XmlElement next = null;
				foreach (XmlElement child in node.SelectNodes("*[not(self::Property)]"))
				{
					if (Same(child.GetAttribute("Name"), path[i]))
						next = child;
				}
				node = next;
			}
			return node;
		}

		static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// The child entries of an entry.
	/// </summary>
	public class DirectoryEntries : IEnumerable
	{
		readonly DirectoryEntry _parent;

		internal DirectoryEntries(DirectoryEntry parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// A new child entry; it reaches the metabase at its CommitChanges.
		/// </summary>
		public DirectoryEntry Add(string name, string schemaClassName)
		{
			return _parent.NewChild(name, schemaClassName);
		}

		public IEnumerator GetEnumerator()
		{
			return _parent.ChildEntries().GetEnumerator();
		}
	}

	/// <summary>
	/// An entry's values by property name; an unknown name gives an empty collection.
	/// </summary>
	public class PropertyCollection : IEnumerable
	{
		readonly Hashtable _values = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				if (!_values.ContainsKey(propertyName))
					_values[propertyName] = new PropertyValueCollection();
				return (PropertyValueCollection)_values[propertyName];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _values.GetEnumerator();
		}
	}

	/// <summary>
	/// The values of one property.
	/// </summary>
	public class PropertyValueCollection : CollectionBase
	{
		/// <summary>
		/// Null when empty, the value when there is one, else all of them.
		/// </summary>
		public object Value
		{
			get
			{
				if (Count == 0)
					return null;
				if (Count == 1)
					return List[0];
				object[] values = new object[Count];
				List.CopyTo(values, 0);
				return values;
			}
			set
			{
				List.Clear();
				if (value != null)
					List.Add(value);
			}
		}

		/// <summary>
		/// Setting the index one past the end adds the value.
		/// </summary>
		public object this[int index]
		{
			get { return List[index]; }
			set
			{
				if (index == Count)
					List.Add(value);
				else
					List[index] = value;
			}
		}

		public int Add(object value)
		{
			return List.Add(value);
		}
	}
}
