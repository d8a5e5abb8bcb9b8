using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using ControllersWrapper;
using ManagedInterface;

namespace ToolbarControllerWrapper
{
	/// <summary>
	/// The toolbar core: builds every view from the description repository/toolbar.xml through the
	/// view's factory and runs the widgets' actions on the browser.
	/// </summary>
	public unsafe class CToolbarWrapper
	{
		private const int MAX_HISTORY = 5;
		private static readonly string[] CONTEXTS = { "search", "services", "settings", "StaticServices" };
		private static readonly CToolbarWrapper _instance = new CToolbarWrapper();

		internal CSharpIBrowser browser;
		private string resources;
		private string descriptionText;
		private XmlDocument description;
		private Dictionary<int, CSharpIWidgetFactory> views = new Dictionary<int, CSharpIWidgetFactory>();
		/// <summary>
		/// Searches of the process, oldest first; seeded from history.hst.
		/// </summary>
		private List<string> history = new List<string>();
		/// <summary>
		/// The edit boxes of every view: the history of the process is each one's.
		/// </summary>
		private List<CSharpIEditBox> editBoxes = new List<CSharpIEditBox>();

		public static CToolbarWrapper instance()
		{
			return _instance;
		}

		public void initialize(CSharpIBrowser _browser)
		{
			browser = _browser;
		}

		/// <summary>
		/// The first view of the process also asks for the description's update and watches its
		/// cookie.
		/// </summary>
		public void createView(CSharpIWidgetFactory factory, int viewID)
		{
			bool first;
			lock (views)
			{
				first = description == null;
				if (first)
					load();
				views[viewID] = factory;
			}
			XmlElement root = description.DocumentElement;
			foreach (XmlElement e in children(root, null))
				create(factory, viewID, e);
			factory.initView();
			factory.globalRefresh();
			if (!first)
				return;
			if (root.GetAttribute("update") != "")
			{
				browser.@lock();
				browser.httpRequest(root.GetAttribute("update"), new CHttpWrapper(handle<ICHttp>(this)), false, "");
			}
			if (root.GetAttribute("cookieName") != "")
				browser.setCookieListener(new CookieListenerWrapper(handle<CookieListener>(this)), root.GetAttribute("cookieDomain"), root.GetAttribute("cookieName"));
		}

		public void initViews()
		{
			foreach (CSharpIWidgetFactory factory in factories())
				factory.initView();
		}

		public void globalRefresh()
		{
			foreach (CSharpIWidgetFactory factory in factories())
				factory.globalRefresh();
		}

		/// <summary>
		/// The box is a native string, not read here: every context of every view is refreshed.
		/// </summary>
		public void refreshBox(std.NativeValue* box)
		{
			foreach (CSharpIWidgetFactory factory in factories())
				foreach (string context in CONTEXTS)
					factory.refreshBox(context);
		}

		/// <summary>
		/// The answer to the update request. A new description goes to the repository, read at the
		/// next start: copyRepository(file) copies the file into repository/ as toolbar.xml.new,
		/// renameRepository("toolbar.xml") puts that in place of toolbar.xml. A body that is no XML
		/// throws here, and the request reports it.
		/// </summary>
		internal void onDone(string status, byte[] data)
		{
			browser.unlock();
			string text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
			if (status != "200" || text == descriptionText)
				return;
			new XmlDocument().LoadXml(text);
			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, data);
			if (browser.copyRepository(file))
				browser.renameRepository("toolbar.xml");
			File.Delete(file);
		}

		/// <summary>
		/// Hands the history with the search added to every view's edit box.
		/// </summary>
		internal void shareHistory(string text)
		{
			string h = addHistory(text);
			lock (editBoxes)
				foreach (CSharpIEditBox box in editBoxes)
					box.addToHistory(h);
		}

		/// <summary>
		/// Adds a search (unless null) and returns the history as EditBox.addToHistory takes it:
		/// oldest first, each entry ended by \x0001.
		/// </summary>
		internal string addHistory(string text)
		{
			lock (history)
			{
				if (text != null)
				{
					history.Remove(text);
					history.Add(text);
					if (history.Count > MAX_HISTORY)
						history.RemoveAt(0);
				}
				return string.Concat(history.Select(h => h + "\x0001"));
			}
		}

		/// <summary>
		/// repository/ and resources/ are beside the browser's assembly.
		/// </summary>
		private void load()
		{
			string folder = Path.GetDirectoryName(browser.GetType().Assembly.Location);
			string repository = Path.Combine(folder, "repository");
			resources = Path.Combine(folder, "resources") + Path.DirectorySeparatorChar;
			descriptionText = File.ReadAllText(Path.Combine(repository, "toolbar.xml"));
			XmlDocument d = new XmlDocument();
			d.LoadXml(descriptionText);
			if (File.Exists(Path.Combine(repository, "history.hst")))
			{
				string[] lines = File.ReadAllLines(Path.Combine(repository, "history.hst")).Where(l => l != "").ToArray();
				history.AddRange(lines.Skip(lines.Length - MAX_HISTORY));
			}
			description = d;
		}

		private void create(CSharpIWidgetFactory factory, int viewID, XmlElement e)
		{
			Node n = new Node(factory, viewID, e, null);
			string context = e.GetAttribute("context"), typeOf = e.GetAttribute("typeOf"), id = e.GetAttribute("id");
			switch (e.Name)
			{
				case "button":
					CButtonWrapper button = new CButtonWrapper();
					button.setICButoon(handle<ICButton>(n));
					n.widget = factory.createButton(button, context, typeOf, id);
					apply(n.widget, typeof(CSharpIButton), e);
					break;
				case "dropDown":
					CDropDownWrapper dropDown = new CDropDownWrapper();
					dropDown.setCDropDown(handle<CDropDown>(n));
					n.widget = factory.createDropDown(dropDown, context, typeOf, id);
					apply(n.widget, typeof(CSharpIDropDown), e);
					break;
				case "dropDownButton":
					CDropDownButtonWrapper dropDownButton = new CDropDownButtonWrapper();
					dropDownButton.setCDropDown(handle<CDropDown>(n));
					n.widget = factory.createDropDownButton(dropDownButton, context, typeOf, id);
					apply(n.widget, typeof(CSharpIDropDownButton), e);
					break;
				case "editBox":
					// Its engines are its menu items, each with a radio mark, one checked.
					CSharpIEditBox editBox = factory.createEditBox(new CEditBoxWrapper(handle<CEditBox>(n)), context, typeOf, id);
					n.widget = editBox;
					lock (editBoxes)
						editBoxes.Add(editBox);
					apply(editBox, typeof(CSharpIEditBox), e);
					foreach (XmlElement engine in children(e, "engine"))
						menuItem(n, editBox, engine).setRadioMark(true);
					n.check(n.items.Find(i => i.element.GetAttribute("checked") == "true") ?? n.items.FirstOrDefault());
					editBox.refreshMenuTemplate();
					if (history.Count > 0)
						editBox.addToHistory(addHistory(null));
					break;
			}
		}

		internal CSharpIMenuItem menuItem(Node owner, CSharpIMenu menu, XmlElement e)
		{
			Node item = new Node(owner.factory, owner.viewID, e, owner);
			CMenuItemWrapper wrapper = new CMenuItemWrapper();
			wrapper.setICMenuItem(handle<ICMenuItem>(item));
			CSharpIMenuItem menuItem = menu.createMenuItem(wrapper);
			item.widget = menuItem;
			apply(menuItem, typeof(CSharpIMenuItem), e);
			owner.items.Add(item);
			return menuItem;
		}

		/// <summary>
		/// Each attribute named after a member of the interface calls it (caption: setCaption,
		/// enableHistory: enableHistory), with one value per parameter, comma-separated when there
		/// are several (geometry="top,left,width,height"); a member without parameters is called
		/// when the value is "true". Other attributes are left to the actions.
		/// </summary>
		internal void apply(object target, Type type, XmlElement e)
		{
			MethodInfo[] members = type.GetMethods().Concat(type.GetInterfaces().SelectMany(i => i.GetMethods())).ToArray();
			foreach (XmlAttribute a in e.Attributes)
			{
				string setter = "set" + char.ToUpper(a.Name[0]) + a.Name.Substring(1);
				MethodInfo member = Array.Find(members, m => m.Name == a.Name || m.Name == setter);
				if (member == null)
					continue;
				ParameterInfo[] parameters = member.GetParameters();
				string[] values = parameters.Length == 1 ? new string[] { a.Value } : a.Value.Split(',');
				try
				{
					if (parameters.Length > 0 || a.Value == "true")
						member.Invoke(target, parameters.Select((p, i) => convert(a.Name, values[i], p.ParameterType)).ToArray());
				}
				catch (Exception)
				{
					// A value the member refuses leaves the widget as it was.
				}
			}
		}

		/// <summary>
		/// Images and icons name files of resources/, unless they are downloaded.
		/// </summary>
		internal object convert(string name, string value, Type type)
		{
			if (type == typeof(bool))
				return value == "true";
			if (type != typeof(string))
				return Convert.ChangeType(value == "" ? "0" : value, type, CultureInfo.InvariantCulture);
			if (value != "" && !value.Contains("http") && (name.EndsWith("image", StringComparison.OrdinalIgnoreCase) || name.EndsWith("icon", StringComparison.OrdinalIgnoreCase)))
				return resources + value;
			return value;
		}

		internal static IEnumerable<XmlElement> children(XmlElement e, string name)
		{
			return e.ChildNodes.OfType<XmlElement>().Where(c => name == null || c.Name == name);
		}

		private CSharpIWidgetFactory[] factories()
		{
			lock (views)
				return views.Values.ToArray();
		}

		/// <summary>
		/// A native struct whose first slot holds a GCHandle of target, as Module1's handles do; it
		/// lives as long as the process.
		/// </summary>
		private static T* handle<T>(object target) where T : unmanaged
		{
			T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
			*(IntPtr*)p = (IntPtr)GCHandle.Alloc(target);
			return p;
		}
	}

	/// <summary>
	/// One element of the description in one view and the widget made from it. The native structs
	/// the wrappers hold reach it through their GCHandle.
	/// </summary>
	internal class Node
	{
		internal readonly CSharpIWidgetFactory factory;
		internal readonly int viewID;
		internal readonly XmlElement element;
		/// <summary>
		/// The edit box of an engine, the drop-down of an item.
		/// </summary>
		internal readonly Node owner;
		internal object widget;
		internal readonly List<Node> items = new List<Node>();
		private Node engine;
		private CSharpIWebPopup popup;

		internal Node(CSharpIWidgetFactory _factory, int _viewID, XmlElement _element, Node _owner)
		{
			factory = _factory;
			viewID = _viewID;
			element = _element;
			owner = _owner;
		}

		/// <summary>
		/// A menu item: an engine is checked, any other item runs its action.
		/// </summary>
		internal void click()
		{
			if (element.Name == "engine")
				owner.check(this);
			else
				run();
		}

		internal void check(Node _engine)
		{
			engine = _engine;
			foreach (Node item in items)
				((CSharpIMenuItem)item.widget).setChecked(item == _engine);
		}

		/// <summary>
		/// The menu is made from the item children when it first drops down.
		/// </summary>
		internal void dropDown()
		{
			if (items.Count == 0)
				foreach (XmlElement item in CToolbarWrapper.children(element, "item"))
					CToolbarWrapper.instance().menuItem(this, (CSharpIMenu)widget, item);
		}

		internal void submit()
		{
			CSharpIEditBox editBox = (CSharpIEditBox)widget;
			string text = editBox.getText();
			if (text.Trim() == "" || engine == null)
				return;
			CToolbarWrapper controller = CToolbarWrapper.instance();
			controller.browser.navigate(engine.element.GetAttribute("url") + Uri.EscapeDataString(text), engine.element.GetAttribute("target"));
			controller.shareHistory(text);
		}

		/// <summary>
		/// The action attribute names a member of the browser or of the web popup, which the view's
		/// factory makes once for the element; its arguments are the attributes named after its
		/// parameters (viewID defaults to the view's, other missing ones to "", false or 0).
		/// </summary>
		internal void run()
		{
			CToolbarWrapper controller = CToolbarWrapper.instance();
			string action = element.GetAttribute("action");
			object target = controller.browser;
			MethodInfo member = typeof(CSharpIBrowser).GetMethod(action);
			if (member == null && (member = typeof(CSharpIWebPopup).GetMethod(action)) != null)
			{
				// The popup's alignment holds for one showing only, so its setters run each time.
				if (popup == null)
					popup = factory.createWebPopup();
				controller.apply(popup, typeof(CSharpIWebPopup), element);
				target = popup;
			}
			if (member == null)
			{
				Trace.WriteLine("unknown action: " + action);
				return;
			}
			member.Invoke(target, member.GetParameters().Select(p => controller.convert(p.Name, element.HasAttribute(p.Name) ? element.GetAttribute(p.Name) : p.Name == "viewID" ? viewID.ToString() : "", p.ParameterType)).ToArray());
		}
	}
}
