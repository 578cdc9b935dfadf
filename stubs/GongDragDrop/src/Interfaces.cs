// A stand-in for gong-wpf-dragdrop's handler interfaces and drag/drop information types.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>Where a drop lands relative to the item under the pointer.</summary>
    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4
    }

    /// <summary>The adorner kinds a drop handler may ask for.</summary>
    public static class DropTargetAdorners
    {
        public static readonly Type Highlight = typeof(object);
        public static readonly Type Insert = typeof(RelativeInsertPosition);
    }

    public interface IDragInfo
    {
        object Data { get; set; }
        object SourceItem { get; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        int InsertIndex { get; }
        RelativeInsertPosition InsertPosition { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);
        bool CanStartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragCancelled();
        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    internal sealed class DragInfo : IDragInfo
    {
        public object Data { get; set; }
        public object SourceItem { get; set; }
        public DragDropEffects Effects { get; set; }
        public Point DragStartPosition { get; set; }
    }

    internal sealed class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public object TargetItem { get; set; }
        public int InsertIndex { get; set; }
        public RelativeInsertPosition InsertPosition { get; set; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
    }
}
