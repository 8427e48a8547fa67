// Stand-in for the Ez Bind library: runtime binds that copy a source variable to observer variables.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Ez.Binding.Vars;

namespace Ez.Binding
{
    /// <summary>On each update event, a changed source value is copied to every observer and the listeners are called.</summary>
    public class Bind
    {
        public string name;
        private ReferencedVariable source;
        private readonly List<ReferencedVariable> observers = new List<ReferencedVariable>();
        private UnityEvent onValueChanged;
        private UnityEvent updateEvent;
        private object value;
        private bool hasValue;

        public Bind(string name) : this(name, null, null) { hasValue = false; }
        public Bind(string name, object value) : this(name, value, null) { }
        public Bind(string name, UnityEvent onValueChanged) : this(name, null, onValueChanged) { hasValue = false; }

        public Bind(string name, object value, UnityEvent onValueChanged)
        {
            this.name = name;
            this.value = value;
            hasValue = true;
            this.onValueChanged = onValueChanged ?? new UnityEvent();
        }

        public bool AddSourceVariable(ReferencedVariable variable)
        {
            if (variable == null || source != null) return false;
            source = variable;
            return true;
        }

        public bool AddObserver(ReferencedVariable variable)
        {
            if (variable == null || observers.Contains(variable)) return false;
            observers.Add(variable);
            if (hasValue) variable.Value = value;
            return true;
        }

        public bool RemoveObserver(ReferencedVariable variable) => observers.Remove(variable);
        public void AddListener(UnityAction listener) => onValueChanged.AddListener(listener);
        public void RemoveListener(UnityAction listener) => onValueChanged.RemoveListener(listener);

        public void ChangeBindUpdateEvent(UnityEvent newUpdateEvent)
        {
            updateEvent?.RemoveListener(Refresh);
            updateEvent = newUpdateEvent;
            updateEvent?.AddListener(Refresh);
        }

        private void Refresh()
        {
            if (source == null) return;
            var current = source.Value;
            if (hasValue && Equals(current, value)) return;
            value = current;
            hasValue = true;
            foreach (var observer in observers.ToArray()) observer.Value = current;
            onValueChanged.Invoke();
        }

        public void Dispose()
        {
            ChangeBindUpdateEvent(null);
            observers.Clear();
            source = null;
            onValueChanged = new UnityEvent();
        }
    }

    /// <summary>A field or property, by name, of an object (the holder).</summary>
    public class ReferencedVariable
    {
        public readonly string bindName;
        public readonly UnityEngine.Object parent;
        private readonly object holder;
        private readonly string variableName;

        public ReferencedVariable(string bindName, UnityEngine.Object parent, string variableName) : this(bindName, parent, parent, null, variableName) { }

        public ReferencedVariable(string bindName, UnityEngine.Object parent, object referenceHolder, string holderName, string variableName)
        {
            this.bindName = bindName;
            this.parent = parent;
            holder = referenceHolder;
            this.variableName = variableName;
        }

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        public object Value
        {
            get
            {
                var t = holder.GetType();
                var p = t.GetProperty(variableName, Flags);
                return p != null ? p.GetValue(holder) : t.GetField(variableName, Flags)?.GetValue(holder);
            }
            set
            {
                var t = holder.GetType();
                var p = t.GetProperty(variableName, Flags);
                if (p != null) p.SetValue(holder, value);
                else t.GetField(variableName, Flags)?.SetValue(holder, value);
            }
        }
    }

    public static class EzBind
    {
        /// <summary>True, with the holder, when the variable lives in a member ("Type name") of the target rather than on it.</summary>
        public static bool GetHolderReferenceIfExists(BindVariable variable, UnityEngine.Object target, out object holder)
        {
            holder = null;
            if (string.IsNullOrEmpty(variable.holderName) || variable.holderName == "None") return false;
            holder = new ReferencedVariable(null, target, variable.holderName.Split(' ')[1]).Value;
            return holder != null;
        }
    }
}

namespace Ez.Binding.Vars
{
    [Serializable]
    public class BindVariable
    {
        public bool useScriptableObject;
        public GameObject gameObject;
        public Component component;
        public ScriptableObject scriptableObject;
        /// <summary>"Type name", or empty when the variable is on the component itself.</summary>
        public string holderName;
        /// <summary>"Type name" of the field or property.</summary>
        public string variableName;
    }

    [Serializable]
    public class BindData
    {
        public string bindName;
        public BindVariable source = new BindVariable();
        public List<BindVariable> observers = new List<BindVariable>();
        public UnityEvent OnValueChanged = new UnityEvent();
    }
}
