// What a NotificationCenter post is about.
public enum NotificationType {
    /// <summary>
    /// The argument is the name of the scene to load.
    /// </summary>
    LoadLevel
}
