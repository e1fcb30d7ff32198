/*
 * Handles drag-and-drop reordering of the audio and video codec lists of the SIP detail view
 * model. In each handler, Validate and Execute share one generic routine. It resolves the dragged
 * codec, the view model and the codec row under the pointer, finds both codecs in the view model's
 * collection, and then copies, moves or swaps them according to the drag effect. Validate runs it
 * with execution off and only answers whether the drop is allowed. Execute runs the same checks
 * and then changes the collection through the base class's insert, move and swap helpers.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactions.DragAndDrop;
using welvorix.core;
using System.Linq;

namespace welvorix.avalonia
{     
    public class ItemsListBoxDropHandler : DropHandlerBase
    {
        /// <summary>
        /// Returns false when any piece is missing: the dragged data is not a codec of type T, the
        /// target is not the view model, or the visual hit at the pointer is not a control bound to
        /// a codec row.
        /// </summary>
        private bool Validate<T>(ListBox listBox, Avalonia.Input.DragEventArgs e, object? sourceContext, object? targetContext, bool bExecute) where T : AudioCodecView
        {
            // Resolve the dragged codec, the view model and the codec row under the pointer
            if (sourceContext is not T draggedItem ||
                targetContext is not SIPDetailViewModel targetViewModel ||
                listBox.GetVisualAt(e.GetPosition(listBox)) is not Control targetControl ||
                targetControl.DataContext is not T topItem)
            {
                return false;
            }

            var collection = targetViewModel.AudioCodecs;

            // Locate the exact index positions within the view model collection
            int sourceIndex = collection.IndexOf(draggedItem);
            int targetIndex = collection.IndexOf(topItem);

            // A codec absent from this collection, such as one dragged from another list, refuses
            // the drop.
            if (sourceIndex == -1 || targetIndex == -1)
                return false;

            // Only a single exact effect matches a case; None or a combination of flags falls
            // through to false.
            switch (e.DragEffects)
            {
                case DragDropEffects.Copy:
                    // Clone the AudioCodecView properties and insert below the target row
                    if (bExecute)
                    {
                        // The copy takes the target row's index as SequenceNo and lands one row
                        // below it: dropping onto row 2 inserts it at index 3 with SequenceNo 2.
                        var duplicatedItem = new AudioCodecView
                        {
                            CodecName = draggedItem.CodecName,
                            CodecEnabled = draggedItem.CodecEnabled,
                            SequenceNo = targetIndex
                        };
                        InsertItem(collection, duplicatedItem, targetIndex + 1);
                    }
                    return true;

                case DragDropEffects.Move:
                    // Move the item next to the target row
                    int executionTargetIndex = (sourceIndex <= targetIndex || targetIndex + 1 == collection.Count) ? targetIndex : targetIndex + 1;
                    if (bExecute)
                    {
                        MoveItem(collection, sourceIndex, executionTargetIndex);
                    }
                    return true;

                case DragDropEffects.Link:
                    // Swap the dragged item with the item under the pointer
                    if (bExecute)
                    {
                        // Swap needs no index adjustment because each item simply takes the
                        // other's place.
                        SwapItem(collection, sourceIndex, targetIndex);
                    }
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Answers whether the drop would be accepted without modifying the collection.
        /// </summary>
        public override bool Validate(object? sender, Avalonia.Input.DragEventArgs e, object? sourceContext, object? targetContext, object? state)
        {
            // Only handle drops raised by a control within a ListBox
            if (e.Source is Control && sender is ListBox listBox)
            {
                return Validate<AudioCodecView>(listBox, e, sourceContext, targetContext, bExecute: false);
            }
            return false;
        }

        /// <summary>
        /// Re-runs every check at the drop position and only then applies the copy, move or swap;
        /// the result reports whether anything was done.
        /// </summary>
        public override bool Execute(object? sender, Avalonia.Input.DragEventArgs e, object? sourceContext, object? targetContext, object? state)
        {
            if (e.Source is Control && sender is ListBox listBox)
            {
                return Validate<AudioCodecView>(listBox, e, sourceContext, targetContext, bExecute: true);
            }
            return false;
        }
    }

    /// <summary>
    /// Mirrors the audio handler step for step, but works on VideoCodecView items and the view
    /// model's VideoCodecs collection.
    /// </summary>
    public class VideoItemsListBoxDropHandler : DropHandlerBase
    {
        private bool Validate<T>(ListBox listBox, Avalonia.Input.DragEventArgs e, object? sourceContext, object? targetContext, bool bExecute) where T : VideoCodecView
        {
            // Resolve the dragged codec, the view model and the codec row under the pointer
            if (sourceContext is not T draggedItem ||
                targetContext is not SIPDetailViewModel targetViewModel ||
                listBox.GetVisualAt(e.GetPosition(listBox)) is not Control targetControl ||
                targetControl.DataContext is not T topItem)
            {
                return false;
            }

            var collection = targetViewModel.VideoCodecs;

            // Locate the exact index positions within the view model collection
            int sourceIndex = collection.IndexOf(draggedItem);
            int targetIndex = collection.IndexOf(topItem);

            if (sourceIndex == -1 || targetIndex == -1)
                return false;

            switch (e.DragEffects)
            {
                case DragDropEffects.Copy:
                    // Clone the VideoCodecView properties and insert below the target row
                    if (bExecute)
                    {
                        var duplicatedItem = new VideoCodecView
                        {
                            CodecName = draggedItem.CodecName,
                            CodecEnabled = draggedItem.CodecEnabled,
                            SequenceNo = targetIndex
                        };
                        InsertItem(collection, duplicatedItem, targetIndex + 1);
                    }
                    return true;

                case DragDropEffects.Move:
                    // Move the item next to the target row
                    int executionTargetIndex = (sourceIndex <= targetIndex || targetIndex + 1 == collection.Count) ? targetIndex : targetIndex + 1;
                    if (bExecute)
                    {
                        MoveItem(collection, sourceIndex, executionTargetIndex);
                    }
                    return true;

                case DragDropEffects.Link:
                    // Swap the dragged item with the item under the pointer
                    if (bExecute)
                    {
                        SwapItem(collection, sourceIndex, targetIndex);
                    }
                    return true;
            }

            return false;
        }

        public override bool Validate(object? sender, Avalonia.Input.DragEventArgs e, object? sourceContext, object? targetContext, object? state)
        {
            // Only handle drops raised by a control within a ListBox
            if (e.Source is Control && sender is ListBox listBox)
            {
                return Validate<VideoCodecView>(listBox, e, sourceContext, targetContext, bExecute: false);
            }
            return false;
        }

        public override bool Execute(object? sender, Avalonia.Input.DragEventArgs e, object? sourceContext, object? targetContext, object? state)
        {
            if (e.Source is Control && sender is ListBox listBox)
            {
                return Validate<VideoCodecView>(listBox, e, sourceContext, targetContext, bExecute: true);
            }
            return false;
        }
    }
}
