using System.Collections.Generic;

/// <summary>
/// Lets scripts post events without knowing who handles them; PersistentObjects observes the scene
/// loads.
/// </summary>
public static class NotificationCenter {
    public delegate void Observer(object arg);

    static Dictionary<NotificationType, List<Observer>> _observers = new Dictionary<NotificationType, List<Observer>>();

    public static void AddObserver(NotificationType type, Observer observer) {
        if (!_observers.ContainsKey(type)) _observers[type] = new List<Observer>();
        _observers[type].Add(observer);
    }

    public static void RemoveObserver(NotificationType type, Observer observer) {
        if (_observers.ContainsKey(type)) _observers[type].Remove(observer);
    }

    public static void Post(NotificationType type, object arg) {
        if (!_observers.ContainsKey(type)) return;
        // A copy, so an observer may remove itself while being told.
        foreach (Observer observer in _observers[type].ToArray()) {
            observer(arg);
        }
    }
}
