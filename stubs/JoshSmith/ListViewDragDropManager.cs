/*
 * Stand-in for WPF.JoshSmith.ServiceProviders.UI's ListViewDragDropManager: lets the user drag a
 * row of a ListView to a new place. The ListView's ItemsSource must be an ObservableCollection<T>.
 * A drop raises ProcessDrop with the old and new index when someone handles it; otherwise the
 * manager moves the item itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.JoshSmith.ServiceProviders.UI
{
	/// <summary>
	/// Lets a ListView's rows be dragged to a new place. A left press records the row under the
	/// pointer, and moving past the system drag distance starts dragging that item. A drop on a
	/// row, or off the rows to the last place, either raises ProcessDrop with both indexes or, when
	/// nothing handles it, moves the item in the ObservableCollection.
	/// </summary>
	public class ProcessDropEventArgs<T> : EventArgs where T : class
	{
		public ObservableCollection<T> ItemsSource { get; }
		public T DataItem { get; }
		public int OldIndex { get; }
		public int NewIndex { get; }

		internal ProcessDropEventArgs(ObservableCollection<T> itemsSource, T dataItem, int oldIndex, int newIndex)
		{
			ItemsSource = itemsSource;
			DataItem = dataItem;
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}
	}

	public class ListViewDragDropManager<T> where T : class
	{
		private readonly ListView _listView;
		private Point _dragStart;
		private int _dragIndex = -1;

		public event EventHandler<ProcessDropEventArgs<T>> ProcessDrop;

		public ListViewDragDropManager(ListView listView)
		{
			_listView = listView;
			_listView.AllowDrop = true;
			_listView.PreviewMouseLeftButtonDown += ListView_PreviewMouseLeftButtonDown;
			_listView.PreviewMouseMove += ListView_PreviewMouseMove;
			_listView.DragOver += ListView_DragOver;
			_listView.Drop += ListView_Drop;
		}

		private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_dragStart = e.GetPosition(_listView);
			_dragIndex = IndexUnder(e.OriginalSource as DependencyObject);
		}

		private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed || _dragIndex < 0)
				return;

			Vector moved = e.GetPosition(_listView) - _dragStart;
			if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;

			T item = _listView.Items[_dragIndex] as T;
			_dragIndex = -1;
			if (item != null)
				DragDrop.DoDragDrop(_listView, new DataObject(typeof(T), item), DragDropEffects.Move);
		}

		private void ListView_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = e.Data.GetDataPresent(typeof(T)) ? DragDropEffects.Move : DragDropEffects.None;
			e.Handled = true;
		}

		private void ListView_Drop(object sender, DragEventArgs e)
		{
			var items = _listView.ItemsSource as ObservableCollection<T>;
			T item = e.Data.GetData(typeof(T)) as T;
			if (items == null || item == null)
				return;

			int oldIndex = items.IndexOf(item);
			int newIndex = IndexUnder(e.OriginalSource as DependencyObject);
			if (newIndex < 0)
				newIndex = items.Count - 1;
			if (oldIndex < 0 || oldIndex == newIndex)
				return;

			if (ProcessDrop != null)
				ProcessDrop(this, new ProcessDropEventArgs<T>(items, item, oldIndex, newIndex));
			else
				items.Move(oldIndex, newIndex);
			e.Handled = true;
		}

		/// <summary>The index of the row holding this element, or -1.</summary>
		private int IndexUnder(DependencyObject element)
		{
			while (element != null && !(element is ListViewItem))
				element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
			return element == null ? -1 : _listView.ItemContainerGenerator.IndexFromContainer(element);
		}
	}
}
