// Stands in for Avalonia.Xaml.Behaviors' drag-and-drop handler base (see Behaviors.cs): a handler
// answers whether a drop is allowed (Validate) and performs it (Execute).
using Avalonia.Input;

namespace Avalonia.Xaml.Interactions.DragAndDrop
{
    public abstract class DropHandlerBase
    {
        public virtual bool Validate(object sender, DragEventArgs e, object sourceContext, object targetContext, object state) => false;

        public virtual bool Execute(object sender, DragEventArgs e, object sourceContext, object targetContext, object state) => false;

        protected static void InsertItem<T>(IList<T> items, T item, int index) => items.Insert(index, item);

        /// <summary>Takes the item out at sourceIndex and puts it in at targetIndex.</summary>
        protected static void MoveItem<T>(IList<T> items, int sourceIndex, int targetIndex)
        {
            var item = items[sourceIndex];
            items.RemoveAt(sourceIndex);
            items.Insert(targetIndex, item);
        }

        protected static void SwapItem<T>(IList<T> items, int sourceIndex, int targetIndex)
            => (items[sourceIndex], items[targetIndex]) = (items[targetIndex], items[sourceIndex]);
    }
}
