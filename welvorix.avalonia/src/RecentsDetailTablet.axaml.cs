/*
 * Passes a call-recording slider's position to the view model's SetSliderPositionCommand as an
 * array holding the slider's CallDetail and its new value. Value changes are forwarded only while
 * that detail's filePlaying flag is false, but a completed thumb drag forwards the position
 * whatever the flag.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using welvorix.core;

namespace welvorix.avalonia;

public partial class RecentsDetailTablet : UserControl
{
    public RecentsDetailTablet()
    {
        InitializeComponent();
    }

    /// <summary>
    /// This handler is raised for every property change on the slider, so the name check limits
    /// work to Value updates.
    /// </summary>
    private void Slider_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property.Name == nameof(Slider.Value))
        {
            if (sender is Slider slider)
            {
                if(slider.DataContext != null)
                {
                    // A non-null DataContext that is not a CallDetail throws InvalidCastException
                    // here.
                    var callDetail = (CallDetail)slider.DataContext;

                    if(!callDetail.filePlaying)
                    {
                        var newValue = slider.Value;
                    
                        object[] pars = [callDetail, newValue];
                    
                        ((RecentsDetailViewModel)this.DataContext!).SetSliderPositionCommand.Execute(pars);
                    }
                }
            }
        }
    }
    
    private void Thumb_DragCompleted(object? sender, VectorEventArgs e)
    {
        if (sender is Slider slider)
        {
            if(slider.DataContext != null)
            {
                var callDetail = (CallDetail)slider.DataContext;

                var newValue = slider.Value;
            
                object[] pars = [callDetail, newValue];
            
                ((RecentsDetailViewModel)this.DataContext!).SetSliderPositionCommand.Execute(pars);
            }
        }
    }
}
