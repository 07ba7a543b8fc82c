/*
 * Data holder for a named notification with an optional sending Component and an optional payload.
 * Each constructor routes through init, which leaves any argument that constructor lacks as null.
 */
using System;
using UnityEngine;

namespace com.next.notifications {
    public class Notification {
        public Component Sender;
        public String Name;
        public object Data;

        public Notification(String name, object data) {
            init(null, name, data);
        }

        public Notification(Component sender, String name) {
            init(sender, name, null);
        }

        public Notification(Component sender, String name, object data) {
            init(sender, name, data);
        }

        void init(Component sender, String name, object data) {
            Sender = sender;
            Name = name;
            Data = data;
        }

    }
}
