/*
 * Returns a fixed circular clip, an ellipse filling a 100 by 100 rectangle at the origin, whatever
 * the input value.
 */
using System;
using System.Globalization;
using System.Reflection.Metadata;
using System.Transactions;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering;
using DynamicData;
using Microsoft.Extensions.Logging;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class ClipGeometryConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A new geometry is created on each call, so callers never share one instance.
        return new EllipseGeometry { Rect = new Rect(0, 0, 100, 100) };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
