/*
 * Process-wide settable slot for an Avalonia TopLevel, null until assigned.
 */
using Avalonia.Controls;

namespace welvorix.services;

public static class ActiveTopLevelHolder
{
    public static TopLevel? Current { get; set; }
}
