// A stand-in for gong-wpf-dragdrop's DragDrop attached properties: they hook the WPF drag and drop
// events of an ItemsControl and hand the drag to IDragSource and the drop to IDropTarget.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        private const string DataFormat = "GongSolutions.Wpf.DragDrop";
        private static DragInfo _dragInfo;

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDragSourceChanged));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDropTargetChanged));
        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));
        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragOver -= DropTarget_PreviewDragOver;
            element.PreviewDrop -= DropTarget_PreviewDrop;
            if ((bool)e.NewValue)
            {
                element.PreviewDragOver += DropTarget_PreviewDragOver;
                element.PreviewDrop += DropTarget_PreviewDrop;
            }
        }

        private static IDragSource DragHandlerOf(UIElement element) =>
            GetDragHandler(element) ?? (element as FrameworkElement)?.DataContext as IDragSource;

        private static IDropTarget DropHandlerOf(UIElement element) =>
            GetDropHandler(element) ?? (element as FrameworkElement)?.DataContext as IDropTarget;

        /// <summary>The item container under the point, searched up from the hit element.</summary>
        private static FrameworkElement ContainerAt(ItemsControl itemsControl, Point position)
        {
            var hit = itemsControl.InputHitTest(position) as DependencyObject;
            while (hit != null && hit != itemsControl)
            {
                if (hit is FrameworkElement fe && itemsControl.ItemContainerGenerator.ItemFromContainer(fe) != DependencyProperty.UnsetValue)
                    return fe;
                hit = VisualTreeHelper.GetParent(hit);
            }
            return null;
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragInfo = null;
            if (sender is ItemsControl itemsControl)
            {
                var container = ContainerAt(itemsControl, e.GetPosition(itemsControl));
                if (container != null)
                {
                    _dragInfo = new DragInfo
                    {
                        SourceItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container),
                        DragStartPosition = e.GetPosition(itemsControl)
                    };
                }
            }
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            var dragInfo = _dragInfo;
            if (dragInfo == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var delta = e.GetPosition(element) - dragInfo.DragStartPosition;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            _dragInfo = null;
            // With no DragHandler set and no IDragSource DataContext, no drag starts here.
            // gong-wpf-dragdrop falls back to its default drag handler instead.
            var handler = DragHandlerOf(element);
            if (handler == null || !handler.CanStartDrag(dragInfo))
                return;
            handler.StartDrag(dragInfo);
            if (dragInfo.Effects == DragDropEffects.None || dragInfo.Data == null)
                return;
            try
            {
                var result = System.Windows.DragDrop.DoDragDrop(element, new DataObject(DataFormat, dragInfo.Data), dragInfo.Effects);
                if (result == DragDropEffects.None)
                    handler.DragCancelled();
            }
            catch (Exception ex)
            {
                if (!handler.TryCatchOccurredException(ex))
                    throw;
            }
        }

        private static DropInfo CreateDropInfo(object sender, DragEventArgs e)
        {
            var info = new DropInfo { Data = e.Data.GetDataPresent(DataFormat) ? e.Data.GetData(DataFormat) : null };
            if (sender is ItemsControl itemsControl)
            {
                var position = e.GetPosition(itemsControl);
                var container = ContainerAt(itemsControl, position);
                if (container != null)
                {
                    info.TargetItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                    info.InsertIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
                    var p = e.GetPosition(container);
                    bool vertical = VisualTreeHelper.GetParent(container) is StackPanel panel && panel.Orientation == Orientation.Vertical;
                    double offset = vertical ? p.Y : p.X;
                    double size = vertical ? container.ActualHeight : container.ActualWidth;
                    if (offset < size / 2)
                    {
                        info.InsertPosition = RelativeInsertPosition.BeforeTargetItem;
                    }
                    else
                    {
                        info.InsertPosition = RelativeInsertPosition.AfterTargetItem;
                        info.InsertIndex++;
                    }
                }
                else
                {
                    info.InsertIndex = itemsControl.Items.Count;
                }
            }
            return info;
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            var handler = DropHandlerOf((UIElement)sender);
            // With no DropHandler set and no IDropTarget DataContext, the drop is ignored here.
            // gong-wpf-dragdrop falls back to its default drop handler instead.
            if (handler == null)
                return;
            var info = CreateDropInfo(sender, e);
            handler.DragOver(info);
            e.Effects = info.Effects;
            e.Handled = true;
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var handler = DropHandlerOf(element);
            if (handler == null)
                return;
            var info = CreateDropInfo(sender, e);
            handler.DragOver(info);
            if (info.Effects != DragDropEffects.None)
            {
                handler.Drop(info);
                (GetDragHandler(element) ?? (element as FrameworkElement)?.DataContext as IDragSource)?.Dropped(info);
            }
            e.Effects = info.Effects;
            e.Handled = true;
        }
    }
}
