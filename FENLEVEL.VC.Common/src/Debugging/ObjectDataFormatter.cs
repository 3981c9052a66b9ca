/*
 * Renders an object graph as indented, brace-delimited text for diagnostic logs. Stringify picks a
 * formatter for the root's type. The formatters then recurse into properties and collection
 * elements through the shared FormatterSupplier, all writing into one StringBuilder while depth
 * counters track nesting. The supplier's call tree stops reference loops, and strings over the
 * size threshold are replaced by references and written in a trailing section when the walk ends.
 * An instance keeps its buffer, depths and string cache between calls, so one Stringify must
 * finish before the next begins.
 */
using System;
using System.Reflection;
using System.Text;
using System.ServiceModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENLEVEL.VC.Common.Extensions;

namespace FENLEVEL.VC.Common.Debugging
{
	internal class ObjectDataFormatter
	{
		/// <summary>
		/// Holds the registered formatters and the chain of objects currently being expanded; the
		/// call tree holds only ancestors of the value being formatted, because each object is
		/// removed once its properties are written.
		/// </summary>
		private class FormatterSupplier 
		{
			private List<object> _callTree = new List<object>();
			private List<OutputFormatter> _formatters = new List<OutputFormatter>();
			public void CallTreeAdd(object item) { _callTree.AddOnce(item); }
			public bool CallTreeContains(object item) { return _callTree.Contains(item); }
			public void CallTreeRemove(object item) { _callTree.Remove(item); }
			/// <summary>
			/// Searches from the newest registration backwards, so later formatters override
			/// earlier ones; the catch-all reflection formatter is registered first, so a lookup
			/// always finds at least that one.
			/// </summary>
			public OutputFormatter FormatterFor(Type t) {
				for (int i = _formatters.Count-1; i >= 0; i--) 
				{
					if (_formatters[i].CanHandle(t)) return _formatters[i];
				}
				return null;
			}
			public void Register(OutputFormatter formatter) {
				_formatters.Add(formatter);
			}
			public void Register(Func<Type, bool> canHandle, Action<object, FormatterSupplier> formatter) {
				_formatters.Add(new OutputFormatter(canHandle, formatter));
			}
		}

		public const string NULL = "<NULL>";
		public const string OUT_OF_RANGE = "Max depth exceeded";
		public const string EXCLUDE_ATTRIBUTE_DEFINED = "(DebugLogExcludeAttribute is defined)";
		
		// Strings longer than LARGE_STRING_THRESHOLD characters long will be placed at the bottom of the log to
		//   improve log readability
		private const int LARGE_STRING_THRESHOLD = 500;
		/// <summary>
		/// Once the buffer passes this many characters, every later formatter lookup resolves to
		/// the out-of-characters formatter.
		/// </summary>
		private const int MAX_CHARS = 1000000;

		/// <summary>
		/// Type of the root passed to Stringify; a root string is never moved to the reference
		/// section, and a root of an ignored type is still expanded.
		/// </summary>
		private System.Type _requestSourceType;
		private FormatterSupplier _supplier;
		private List<Type> _ignoreTypes = new List<Type>() {
			typeof(System.Windows.Input.ICommand),
			typeof(Delegate),
			typeof(System.Windows.Forms.Control),
			typeof(System.Windows.FrameworkElement),
			typeof(System.Xml.XmlDocument),
		};
		private readonly List<string> _largeStringCache = new List<string>();
		/// <summary>
		/// _logicalDepth rises by one for each object or collection opened, and once it exceeds 10
		/// the value is written as OUT_OF_RANGE instead.
		/// </summary>
		private readonly int _maxDepth = 10;
		private int _logicalDepth = 0;
		/// <summary>
		/// Base indentation comes from SetTabDepth; nesting adds to it and takes it away again, so
		/// it returns to the base after each object.
		/// </summary>
		private int _tabDepth = 0;
		private readonly StringBuilder _sb = new StringBuilder();

		private static readonly char[] _trimChars = new [] { ',', '\n', '\r', '\t' };

		public ObjectDataFormatter() {
			_registerDefaultFormatters();
		}
		public void SetTabDepth(int depth) {
			_tabDepth = depth;
		}
		public string Stringify(object item) {
			if (item == null) return NULL;

			_requestSourceType = item.GetType();
			// Clears output from any earlier call; the large-string cache is emptied at the end of
			// each call instead.
			_sb.Length = 0;

			// A formatter that throws leaves the depths and the string cache as they were before
			// the call, so later calls are not indented, cut off or referenced wrongly.
			var tabDepth = _tabDepth;
			try
			{
				var formatter = _supplier.FormatterFor(item.GetType());
				formatter.Format(item, _supplier);

				_insertLargeStringReferences();
			}
			finally
			{
				_tabDepth = tabDepth;
				_logicalDepth = 0;
				_largeStringCache.Clear();
			}

			return _sb.ToString();
		}
		private void _append(char value) => _sb.Append(value);
		private void _append(string value) => _sb.Append(value);
		private void _appendLine(string value=null) {
			if (value == null)
			{
				_sb.AppendLine();
			}
			else _sb.AppendLine(value);
		}

		private void _prefix() => _sb.Append(new string('\t', _tabDepth));

		private class OutputFormatter 
		{
			protected Func<Type, bool> _canHandle;
			protected Action<object, FormatterSupplier> _formatter;
			public OutputFormatter(Func<Type, bool> canHandle, Action<object, FormatterSupplier> formatter)
			{
				_canHandle = canHandle;
				_formatter = formatter;
			}
			public virtual bool CanHandle(Type t) => _canHandle(t);
			public virtual void Format(object item, FormatterSupplier supplier) => _formatter(item, supplier);
		}
		
		private void _registerDefaultFormatters()
		{
			_supplier = new FormatterSupplier();
			// FormatterFor searches newest first, so the exact string and wrapper formatters win
			// over the IEnumerable one (a string is enumerable), and reflection is used only when
			// nothing else matches.
			_supplier.Register(x => true, _formatViaReflection); // must be first
			_supplier.Register(x => typeof(IEnumerable).IsAssignableFrom(x), _formatIenumerable);
			_supplier.Register(x => x == typeof(string), _formatString);
			_supplier.Register(x => x == typeof(NonSerializableDataWrapper), _formatNonSerializableDataObject);

			// This test ignores the type and reads the buffer length, so past 1,000,000 characters
			// every remaining value becomes the limit message, while property names and braces are
			// still written.
			_supplier.Register(x => _sb.Length > MAX_CHARS, _formatOutOfCharacters); // must be last
		}

		private void _formatOutOfCharacters(object item, FormatterSupplier supplier)
		{
			_append($"(MAXIMUM LENGTH EXCEEDED ({MAX_CHARS} characters))");
		}

		private void _formatString(object item, FormatterSupplier supplier)
		{
			// format in quotes, to indicate the string is NULL or an empty string
			string str = item == null ? NULL : $"\"{item}\"";

			//
			// Prevent log spam by truncating very long strings
			//
			if (str.Length > LARGE_STRING_THRESHOLD && _requestSourceType != typeof(string))
			{
				//
				// Unless the source is directly the string object, place the string at the bottom of the log
				//  to improve log readability
				//
				var idx = _largeStringCache.IndexOf(str);
				// Example: a property holding a 600-character string writes "(Max string length
				// exceeded. String stored at StringRef_0)"; the same text seen again reuses index
				// 0 because IndexOf finds it. The length counts the two added quotes.
				if (idx == -1)
				{
					_largeStringCache.Add(str);
					idx = _largeStringCache.Count - 1;
				}

				_append($"(Max string length exceeded. String stored at StringRef_{idx})");
			}
			else
			{
				// add tabs after newlines to preserve log formatting
				str = str.Replace(Environment.NewLine, Environment.NewLine + new String('\t', _tabDepth));
				_append(str);
			}
		}


		private void _formatViaReflection(object item, FormatterSupplier supplier)
		{
			if (_logicalDepth > _maxDepth)
			{
				_append(OUT_OF_RANGE);
				return;
			}
			if (item == null)
			{
				_append(NULL);
				return;
			}
			// A loop is reported only when the item is an ancestor on the current path; the same
			// object reached through two sibling properties is written both times.
			if (supplier.CallTreeContains(item))
			{
				_append("(Reference loop detected)");
				return;
			}

			string ignoredTypeMessage = null;
			var t = item.GetType();
			// The root object is expanded even when its type would otherwise be ignored.
			if (t != _requestSourceType && (ignoredTypeMessage = _ignoredTypeMessage(t)) != null)
			{
				_append(ignoredTypeMessage);
				return;
			}

			string itemStr = null;
			try
			{
				itemStr = item.ToString(); // careful if this is overridden by a buggy implementation
			}
			catch (InvalidOperationException e) when(e.Message == "The calling thread cannot access this object because a different thread owns it.")
			{
				// On a cross-thread access error the ToString call is repeated through
				// UiSyncContext.OnUI; any other failure becomes the error text.
				try
				{
					Threading.UiSyncContext.OnUI(x => itemStr = item.ToString());
				}
				catch (Exception err2)
				{
					itemStr = $"(Error getting value: {err2.Message})";
				}
			}
			catch (Exception e)
			{
				itemStr = $"(Error getting value: {e.Message})";
			}
			// Object.ToString returns the type's full name when not overridden, so any other text
			// is taken as the object's own representation and written as is, with no property
			// walk.
			if (itemStr != t.FullName)
			{
				// ToString method was overridden
				_append(itemStr);
				return;
			}


			// Added before the properties are read and removed in finally, so the item counts as
			// an ancestor only while its own properties are written, even if one of them throws.
			supplier.CallTreeAdd(item);
			try
			{ 
				var props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
				if (props.Length == 0)
				{
					_append("(No browsable properties)");
					return;
				}
				_appendLine($"[{t.FullName}]");
				_startObject();
				_appendLine();
				_depthIncrease();

				foreach (var prop in props)
				{
					_prefix();

					var pType = prop.PropertyType;
					if ((ignoredTypeMessage = _ignoredTypeMessage(pType)) != null)
					{
						_appendLine(prop.Name + "=" + ignoredTypeMessage + ",");
						continue;
					}
					if (prop.GetGetMethod() == null)
					{
						_appendLine(prop.Name + "=(No property get method)");
						continue;
					}
					if (prop.HasAttribute<DebugLogExcludeAttribute>())
					{ 
						_appendLine(prop.Name + "=(DebugLogExcludeAttribute is defined)");
						continue;
					}

					object propValue = null;
					try
					{
						propValue = prop.GetValue(item, null);
					}
					catch (InvalidOperationException e) when (e.Message == "The calling thread cannot access this object because a different thread owns it.")
					{
						try
						{
							Threading.UiSyncContext.OnUI(x => propValue = prop.GetValue(item, null));
						}
						catch (Exception err2)
						{
							_appendLine(prop.Name + $"=(Error getting value: {err2.Message}),");
							continue;
						}
					}
					catch (Exception err)
					{
						_appendLine(prop.Name + $"=(Error getting value: {err.Message}),");
						continue;
					}

					if (propValue == null)
					{
						_appendLine(prop.Name + "=<NULL>,");
						continue;
					}

					// The formatter is chosen by the declared property type, not the value's
					// runtime type; a string held in an object-typed property goes to the
					// reflection formatter, which writes it through ToString without quotes or the
					// length check.
					var formatter = supplier.FormatterFor(pType);
					_append(prop.Name + "=");
					formatter.Format(propValue, supplier);
					_appendLine(",");
				}

				_depthDecrease();
				// Removes the comma, newline and tabs after the last entry, so "Id=5,\r\n" ends as
				// "Id=5" before the newline and closing brace.
				_trimEnd();
				_appendLine();
				_endObject();
			}
			finally
			{
				supplier.CallTreeRemove(item);
			}
		}

		private string _ignoredTypeMessage(Type t)
		{
			// The attribute test comes first and is not relaxed for the root type; an ignore entry
			// is skipped only when it is exactly the root's type, and otherwise it matches
			// subclasses and implementations through IsAssignableFrom.
			if (t.HasAttribute<DebugLogExcludeAttribute>()) return EXCLUDE_ATTRIBUTE_DEFINED;
			
			foreach (var ig in _ignoreTypes)
			{
				if (_requestSourceType == ig) continue;
				if (ig.IsAssignableFrom(t)) return "(Ignored type: " + ig.Namespace + "." + ig.Name + ")";
			}
			return null;
		}

		private void _formatIenumerable(object item, FormatterSupplier supplier)
		{
			// don't break out if empty, since we need some sort of visual indicator in the log that this was
			//   a param, not just missing

			// *** careful *** Dear Lord, lots of threading issues with collections. No fun
			if (_logicalDepth > _maxDepth)
			{
				_append(OUT_OF_RANGE);
				return;
			}

			// The empty test and the whole enumeration run inside one UiSyncContext.OnUI call; the
			// empty test takes its own enumerator, so the elements are enumerated from the start a
			// second time.
			Threading.UiSyncContext.OnUI(x =>
			{
				var enumerable = (IEnumerable)item;
				if (!enumerable.GetEnumerator().MoveNext())
				{
					_append("(Empty collection)");
					return;
				}

				_appendLine();
				_startObject();
				_appendLine();
				_depthIncrease();

				int i = -1;
				foreach (var element in enumerable)
				{
					i++;
					if (element == null)
					{
						_appendLine($"[{i}]={NULL},");
						continue;
					}

					// Elements, unlike properties, are formatted by their runtime type and indexed
					// from 0 in enumeration order.
					var formatter = supplier.FormatterFor(element.GetType());
					_prefix();
					_append($"[{i}]=");

					formatter.Format(element, supplier);
					_appendLine(",");
				}

				_depthDecrease();
				_trimEnd();
				_appendLine();
				_endObject();
			});
		}
		private void _formatNonSerializableDataObject(object item, FormatterSupplier supplier)
		{
			// The wrapper's text is used as it is; only its line breaks are re-indented to the
			// current tab depth.
			var obj = (NonSerializableDataWrapper)item;
			var spaces = new String('\t', _tabDepth);
			var str = obj.StringValue.Replace(Environment.NewLine, Environment.NewLine + spaces);
			_append(str);
		}

		private void _insertLargeStringReferences()
		{
			if (_largeStringCache.Count == 0) return;

			_appendLine();
			_appendLine();
			_appendLine("String references:");

			for (int i = 0; i < _largeStringCache.Count; i++)
			{
				_appendLine($"[StringRef_{i}]={_largeStringCache[i]}");
				_appendLine();
			}

			// Emptied so the next Stringify numbers its references from StringRef_0 again.
			_largeStringCache.Clear();
		}

		private void _depthIncrease() { _tabDepth++; _logicalDepth++; }
		private void _depthDecrease() { _tabDepth--; _logicalDepth--; }
		private void _startObject() { _prefix(); _append("{"); }
		private void _endObject() { _prefix(); _append("}"); }
		private void _trimEnd() { while (_sb.Length != 0 && _trimChars.Contains(_sb[_sb.Length-1])) _sb.Length--; }
	}
}
