/*
 * Builds the list of logger types a user can add and creates the chosen one. The list is gathered
 * by reflection when the view model is built. Setting SelectedLoggerType recomputes why it cannot
 * be added and its description. SaveCommand runs only when a type is selected and no reason is
 * set; it creates the logger, registers it with LogService and hands its view model to the
 * optional callback.
 */
using System;
using System.Linq;
using System.Reflection;
using FENLEVEL.VC.Common.Service.Logging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENLEVEL.VC.Common.UI;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Performance;
using System.Windows.Input;

namespace FENLEVEL.VC.Common.Debugging.Views
{
	public class AddLoggerVm : ViewModelBase
	{
		public Type SelectedLoggerType
		{
			get { return _selectedLoggerType; }
			set
			{
				_selectedLoggerType = value;
				NotifyPropertyChanged("SelectedLoggerType");
				_validateSelectedLogger();
				SelectedLoggerDescription = _getDescription(value);
			}
		}
		public ObservableCollection<Type> AvailableLoggerTypes
		{
			get { return _availableLoggerTypes; }
			set { _availableLoggerTypes = value; NotifyPropertyChanged("AvailableLoggerTypes"); }
		}
		public string SelectedLoggerDescription
		{
			get { return _selectedLoggerDescription; }
			set { _selectedLoggerDescription = value; NotifyPropertyChanged("SelectedLoggerDescription"); }
		}
		public string CannotAddMessage
		{
			get { return _cannotAddMessage; }
			set { _cannotAddMessage = value; NotifyPropertyChanged("CannotAddMessage"); }
		}
		
		private Action<LoggerInfoViewModel> _addedCallback;
		private Type _selectedLoggerType;
		private ObservableCollection<Type> _availableLoggerTypes;
		private string _selectedLoggerDescription;
		private string _cannotAddMessage;

		private void _validateSelectedLogger()
		{
			if (SelectedLoggerType == null) return;
			CannotAddMessage = _getCannotAddReason(SelectedLoggerType);
		}

		/// <summary>
		/// Snapshot of the registered loggers taken when the view model is created; loggers
		/// registered afterwards are not seen by the single-instance check.
		/// </summary>
		private List<LoggerInfoViewModel> _existingLoggers = LogService.GetLoggerInfo();

		public AddLoggerVm()
		{
			AvailableLoggerTypes = _getAvailableLoggerTypes();
			SelectedLoggerType = AvailableLoggerTypes.FirstOrDefault();
		}

		public AddLoggerVm(Action<LoggerInfoViewModel> addedCallback=null)
		{
			using (PerformanceTrack.Track("DEFAULT").Comment("Generating list of all ILogger implementations in the AppDomain"))
			{
				_addedCallback = addedCallback;
				AvailableLoggerTypes = _getAvailableLoggerTypes();
				SelectedLoggerType = AvailableLoggerTypes.FirstOrDefault();
			}
		}

		private string _getCannotAddReason(Type loggerType)
		{
			// Only attributes declared directly on the type count, since inherit is false and the
			// match is on the exact attribute type; a null result means the logger may be added.
			if (SelectedLoggerType.GetCustomAttributes(false).Any(x => x.GetType() == typeof(Util.SingleInstanceAttribute)))
			{
				if (_existingLoggers.Any(x => x.LoggerType == SelectedLoggerType))
				{ 
					return "Only a single instance of this type of logger may be in-use at a time "
						 + "and an instance is already registered with the Logger service.";
				}
			}

			return null;
		}

		private ObservableCollection<Type> _getAvailableLoggerTypes()
		{ 
			List<Type> loggerTypes = new List<Type>();

			var asms = AppDomain.CurrentDomain.GetAssemblies();
			// Assemblies whose full name starts with "System", in any case, are skipped before
			// their references are read.
			var appAsms = asms.Where(x => !x.FullName.StartsWith("System", StringComparison.OrdinalIgnoreCase));
			var vcCommon = Assembly.GetExecutingAssembly();
			var vcCommonName = vcCommon.GetName().Name;
			foreach (var asm in appAsms)
			{
				// only allow loggers in assemblies that reference vcCommon or are vcCommon
				var refsCommon = asm.GetReferencedAssemblies().Any(x => x.Name == vcCommonName);
				if (!refsCommon && asm != vcCommon) continue;

				// Keeps concrete types assignable to ILogger and drops non-public top-level types.
				loggerTypes.AddRange(asm.GetTypes().Where(x => typeof(ILogger).IsAssignableFrom(x) 
					&& !x.IsNotPublic && !x.IsAbstract && x != typeof(ILogger)));
			}

			LogService.Debug("Available logger types:\n" + String.Join("\n", loggerTypes.Select(x => x.FullName).ToArray()));
			return loggerTypes.OrderBy(x => x.FullName).AsObservable();
		}
		private LoggerInfoViewModel _generateLogger()
		{
			// Needs a public parameterless constructor on the selected type;
			// Activator.CreateInstance throws otherwise.
			ILogger newLogger = (ILogger)Activator.CreateInstance(SelectedLoggerType);
			LogService.AddLogger(newLogger);
			return new LoggerInfoViewModel(newLogger);
		}
		private string _getDescription(Type type)
		{
			// Inherited attributes are included, and only the first one's Description is used; a
			// type without one, or no type, gets a null description.
			var attributes = type?.GetCustomAttributes(typeof(Util.TypeDescriptionAttribute), true);
			if (attributes == null || attributes.Length == 0) return null;
			return ((Util.TypeDescriptionAttribute)attributes[0]).Description;
		}

		public ICommand SaveCommand
		{ get {
				return GetCommand("SaveCommand",
					() =>
					{
						// The owning window closes before the logger is created and registered.
						Owner?.Close();
						var logger = _generateLogger();
						LogService.Debug("Added new logger: " + logger.LoggerType.Name);
						_addedCallback?.Invoke(logger);
					}, // ok
					() => SelectedLoggerType != null
						&& CannotAddMessage == null,
						"SelectedLoggerType",
						"CannotAddMessage");
			}
		}
		public ICommand CancelCommand
		{
			get
			{
				return GetCommand("CancelCommand",
					() => { Owner?.Close(); }, // ok
					() => true);
			}
		}
	}
}
