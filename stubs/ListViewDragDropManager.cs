// Stand-in for the outside library WPF.ListViewDragDropManager (reordering by drag and drop), which no package registry serves:
// lets the user move the items of a ListView to another place by dragging them with the mouse.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPF.ListViewDragDropManager.UI
{
    public class ListViewDragDropManager<ItemType> where ItemType : class
    {
        private ListView listView;

        // where the mouse went down, and on which item
        private Point startPoint;
        private ItemType draggedItem = null;
        private bool bDragging = false;

        public ListViewDragDropManager(ListView listView)
        {
            this.listView = listView;
            this.listView.AllowDrop = true;

            this.listView.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(listView_PreviewMouseLeftButtonDown);
            this.listView.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(listView_PreviewMouseLeftButtonUp);
            this.listView.PreviewMouseMove += new MouseEventHandler(listView_PreviewMouseMove);
            this.listView.Drop += new DragEventHandler(listView_Drop);
        }

        private void listView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(listView);
            draggedItem = ItemAt(startPoint);
        }

        private void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // a click, no drag
            draggedItem = null;
        }

        private void listView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (bDragging || draggedItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point pos = e.GetPosition(listView);
            if (Math.Abs(pos.X - startPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(pos.Y - startPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // blocks until the item is dropped
            bDragging = true;
            try
            {
                DragDrop.DoDragDrop(listView, new DataObject(typeof(ItemType), draggedItem), DragDropEffects.Move);
            }
            finally
            {
                bDragging = false;
                draggedItem = null;
            }
        }

        private void listView_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(ItemType)))
            {
                return;
            }

            ItemType item = e.Data.GetData(typeof(ItemType)) as ItemType;
            if (item == null || !listView.Items.Contains(item))
            {
                return;
            }

            // the item under the drop point; none: the end of the list
            ItemType target = ItemAt(e.GetPosition(listView));

            // Always try to catch exceptions, so that the program doesn't crash
            try
            {
                if (!Object.ReferenceEquals(target, item))
                {
                    int newIndex = (target != null) ? listView.Items.IndexOf(target) : listView.Items.Count - 1;

                    listView.Items.Remove(item);
                    if (newIndex < 0 || newIndex > listView.Items.Count)
                    {
                        newIndex = listView.Items.Count;
                    }
                    listView.Items.Insert(newIndex, item);
                }

                listView.SelectedItem = item;
            }
            catch (Exception)
            {
            }

            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        // walk up from the element under the point to its ListViewItem, and get the item of it
        private ItemType ItemAt(Point pos)
        {
            DependencyObject element = listView.InputHitTest(pos) as DependencyObject;

            while (element != null && element != listView && !(element is ListViewItem))
            {
                if (element is Visual || element is Visual3D)
                {
                    element = VisualTreeHelper.GetParent(element);
                }
                else
                {
                    element = LogicalTreeHelper.GetParent(element);
                }
            }

            ListViewItem container = element as ListViewItem;
            if (container == null)
            {
                return null;
            }

            object item = listView.ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue || item == null)
            {
                // items added directly are their own containers
                if (listView.Items.Contains(container))
                {
                    item = container;
                }
            }

            return item as ItemType;
        }
    }

    public class ProcessDropEventArgs<ItemType> : EventArgs where ItemType : class
    {
    }
}
