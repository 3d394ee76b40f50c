// Stand-in for Plugin.FirebasePushNotification: keeps the subscriptions and handlers; no push arrives here.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "") { Data = data; Identifier = identifier; }
        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }
        void Subscribe(string topic);
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new LocalPushNotification();
    }

    class LocalPushNotification : IFirebasePushNotification
    {
        readonly List<string> _topics = new List<string>();
        public string[] SubscribedTopics => _topics.ToArray();
        public void Subscribe(string topic) { if (!_topics.Contains(topic)) _topics.Add(topic); }
        /// <summary>
        /// None of these events is ever raised here, OnTokenRefresh included, which the plugin
        /// raises when a token is issued or renewed.
        /// </summary>
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;
        public event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
    }
}
