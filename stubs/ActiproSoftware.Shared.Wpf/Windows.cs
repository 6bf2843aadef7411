// Stand-in for the Actipro shared routed event argument types (ActiproSoftware.Windows).
using System.Windows;

namespace ActiproSoftware.Windows
{
    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    public class PropertyChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public PropertyChangedRoutedEventArgs(RoutedEvent routedEvent, object source, T oldValue, T newValue)
            : base(routedEvent, source)
        {
            // Here oldValue is dropped, while the Actipro class also exposes it as OldValue.
            NewValue = newValue;
        }
        public T NewValue { get; private set; }
    }

    public class PropertyChangingRoutedEventArgs<T> : PropertyChangedRoutedEventArgs<T>
    {
        public PropertyChangingRoutedEventArgs(RoutedEvent routedEvent, object source, T oldValue, T newValue)
            : base(routedEvent, source, oldValue, newValue) { }
    }

    public class ObjectPropertyChangedRoutedEventArgs : PropertyChangedRoutedEventArgs<object>
    {
        public ObjectPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, object source, object oldValue, object newValue)
            : base(routedEvent, source, oldValue, newValue) { }
    }
}
