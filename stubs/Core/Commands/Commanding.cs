// Stand-in for the maker's core library: commanding. A command source attached to an element runs its command on the
// command target that supports it when the element raises its event, with the source's parameter or else the target's;
// targets are found up the element tree or among the registered ones; a change notice re-queries the sources' CanExecute.
// A source is a Freezable so that bindings on it (its parameter) see the element's data context. Written from its callers in src/.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Infragistics.Collections;

namespace Infragistics.Controls
{
	#region ICommandTarget

	/// <summary>An object that commands run on.</summary>
	public interface ICommandTarget
	{
		/// <summary>The parameter to run the source's command with.</summary>
		object GetParameter(CommandSource source);

		bool SupportsCommand(ICommand command);
	}

	#endregion // ICommandTarget

	#region CommandBase

	/// <summary>A command that knows the source it runs for (<see cref="CommandSource"/>, null when run directly).</summary>
	public abstract class CommandBase : ICommand
	{
		public CommandSource CommandSource { get; internal set; }

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public abstract bool CanExecute(object parameter);

		public virtual void Execute(object parameter)
		{
		}
	}

	#endregion // CommandBase

	#region CommandSource

	/// <summary>
	/// Set through <see cref="Commanding.CommandProperty"/> on an element; runs its command on the resolved target when the
	/// element raises the event named by <see cref="EventName"/>, and keeps the element enabled only while the command can run.
	/// </summary>
	public abstract class CommandSource : Freezable
	{
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter",
			typeof(object), typeof(CommandSource), new PropertyMetadata(null, (d, e) => ((CommandSource)d).Requery()));

		private static readonly MethodInfo HandlerMethod = typeof(CommandSource).GetMethod(nameof(OnSourceEvent), BindingFlags.Instance | BindingFlags.NonPublic);
		private ICommand _command;
		private EventInfo _event;
		private Delegate _handler;

		public ICommand Command
		{
			get { return _command ?? (_command = this.ResolveCommand()); }
		}

		/// <summary>The parameter to query and run the command with; when null, the target's (<see cref="ICommandTarget.GetParameter"/>).</summary>
		public object CommandParameter
		{
			get { return this.GetValue(CommandParameterProperty); }
			set { this.SetValue(CommandParameterProperty, value); }
		}

		/// <summary>The event of the source element that runs the command.</summary>
		public string EventName { get; set; } = "Click";

		/// <summary>Set while the command runs: stops the source element's event from routing further.</summary>
		public bool Handled { get; set; }

		public FrameworkElement SourceElement { get; private set; }

		/// <summary>The target the command last ran or was queried on.</summary>
		public object Target { get; private set; }

		protected abstract ICommand ResolveCommand();

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(this.GetType());
		}

		internal void Attach(FrameworkElement element)
		{
			this.SourceElement = element;
			_event = element.GetType().GetEvent(this.EventName);

			if (_event == null)
				throw new InvalidOperationException(element.GetType().Name + " has no event " + this.EventName + ".");

			_handler = Delegate.CreateDelegate(_event.EventHandlerType, this, HandlerMethod);
			_event.AddEventHandler(element, _handler);
			CommandSourceManager.Sources.Add(this);
		}

		internal void Detach()
		{
			if (this.SourceElement != null)
				_event.RemoveEventHandler(this.SourceElement, _handler);

			CommandSourceManager.Sources.Remove(this);
			this.SourceElement = null;
		}

		/// <summary>Queries the command on the target and, when <paramref name="execute"/> is true and it can, runs it.</summary>
		internal bool Invoke(bool execute)
		{
			ICommand command = this.Command;
			if (command == null)
				return false;

			ICommandTarget target = CommandSourceManager.ResolveTarget(this, command);
			CommandBase commandBase = command as CommandBase;
			this.Target = target;

			if (commandBase != null)
				commandBase.CommandSource = this;
			try
			{
				object parameter = this.CommandParameter ?? (target == null ? null : target.GetParameter(this));
				bool canExecute = command.CanExecute(parameter);

				if (execute && canExecute)
					command.Execute(parameter);

				return canExecute;
			}
			finally
			{
				if (commandBase != null)
					commandBase.CommandSource = null;
			}
		}

		internal void Requery()
		{
			if (this.SourceElement != null)
				this.SourceElement.SetCurrentValue(UIElement.IsEnabledProperty, this.Invoke(false));
		}

		private void OnSourceEvent(object sender, EventArgs e)
		{
			this.Handled = false;
			this.Invoke(true);

			RoutedEventArgs routed = e as RoutedEventArgs;
			if (this.Handled && routed != null)
				routed.Handled = true;
		}
	}

	#endregion // CommandSource

	#region Commanding

	/// <summary>The attached properties of commanding: an element's command source and the command target set on an element.</summary>
	public static class Commanding
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command",
			typeof(CommandSource), typeof(Commanding), new PropertyMetadata(null, OnCommandChanged));

		public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.RegisterAttached("CommandTarget",
			typeof(object), typeof(Commanding), new PropertyMetadata(null));

		public static CommandSource GetCommand(DependencyObject d)
		{
			return (CommandSource)d.GetValue(CommandProperty);
		}

		public static void SetCommand(DependencyObject d, CommandSource value)
		{
			d.SetValue(CommandProperty, value);
		}

		public static object GetCommandTarget(DependencyObject d)
		{
			return d == null ? null : d.GetValue(CommandTargetProperty);
		}

		public static void SetCommandTarget(DependencyObject d, object value)
		{
			d.SetValue(CommandTargetProperty, value);
		}

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// a change of the source's own parameter, not a new source
			if (e.OldValue == e.NewValue)
				return;

			if (e.OldValue is CommandSource oldSource)
				oldSource.Detach();

			if (e.NewValue is CommandSource newSource && d is FrameworkElement element)
				newSource.Attach(element);
		}
	}

	#endregion // Commanding

	#region CommandSourceManager

	/// <summary>Holds the registered command targets and the attached command sources (weakly), and re-queries the sources.</summary>
	public static class CommandSourceManager
	{
		[ThreadStatic]
		private static WeakList<ICommandTarget> _targets;

		[ThreadStatic]
		private static WeakList<CommandSource> _sources;

		internal static WeakList<CommandSource> Sources
		{
			get { return _sources ?? (_sources = new WeakList<CommandSource>()); }
		}

		private static WeakList<ICommandTarget> Targets
		{
			get { return _targets ?? (_targets = new WeakList<ICommandTarget>()); }
		}

		/// <summary>Makes the target a candidate for commands whose source has no supporting target above it.</summary>
		public static void RegisterCommandTarget(ICommandTarget target)
		{
			if (!Targets.Contains(target))
				Targets.Add(target);
		}

		/// <summary>Re-queries CanExecute of every attached source whose command is of the given type, and of WPF's command users.</summary>
		public static void NotifyCanExecuteChanged(Type commandType)
		{
			foreach (CommandSource source in Sources)
			{
				if (commandType.IsInstanceOfType(source.Command))
					source.Requery();
			}

			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// The nearest target up the source element's tree (an element that is one, or the command target set on an element)
		/// that supports the command; else the registered target that holds the keyboard focus, else the first registered one.
		/// </summary>
		internal static ICommandTarget ResolveTarget(CommandSource source, ICommand command)
		{
			ICommandTarget found = null;
			Predicate<DependencyObject> supports = d =>
			{
				found = Supporting(d, command) ?? Supporting(Commanding.GetCommandTarget(d), command);
				return found != null;
			};

			if (source.SourceElement != null && PresentationUtilities.GetVisualAncestor(source.SourceElement, supports) != null)
				return found;

			foreach (ICommandTarget target in Targets)
			{
				if (!target.SupportsCommand(command))
					continue;

				UIElement element = target as UIElement;
				if (element != null && element.IsKeyboardFocusWithin)
					return target;

				found = found ?? target;
			}

			return found;
		}

		private static ICommandTarget Supporting(object candidate, ICommand command)
		{
			ICommandTarget target = candidate as ICommandTarget;
			return target != null && target.SupportsCommand(command) ? target : null;
		}
	}

	#endregion // CommandSourceManager
}
