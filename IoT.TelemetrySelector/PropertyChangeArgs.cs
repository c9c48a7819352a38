/*
 * Holds shared, preallocated property-change event arguments, so view models can raise
 * notifications without allocating a new args object each time.
 */
using System.ComponentModel;

internal static class PropertyChangeArgs {
    
    internal static readonly PropertyChangedEventArgs CloseCommand;
    
    internal static readonly PropertyChangedEventArgs Tags;
    
    internal static readonly PropertyChangedEventArgs IsEnabled;
    
    internal static readonly PropertyChangedEventArgs IsSelected;
    
    internal static readonly PropertyChangedEventArgs Name;
    
    internal static readonly PropertyChangedEventArgs SaveTagsCommand;
    /// <summary>
    /// Runs once before any field is first read. Each name string must match the bound property's
    /// name exactly for the notification to reach its bindings.
    /// </summary>
    static PropertyChangeArgs() {
        CloseCommand = new PropertyChangedEventArgs("CloseCommand");
        Tags = new PropertyChangedEventArgs("CreateTagsCommand");
        IsEnabled = new PropertyChangedEventArgs("IsEnabled");
        IsSelected = new PropertyChangedEventArgs("IsSelected");
        Name = new PropertyChangedEventArgs("Name");
        SaveTagsCommand = new PropertyChangedEventArgs("SaveTagsCommand");
    }
}
