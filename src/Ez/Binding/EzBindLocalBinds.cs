using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Ez.Binding.Vars;

// This script is used to dynamically create binds on the gameobject.
// It is especially useful for prefabs pooling systems, where references are being cleaned/reseted and can't be previously set in a editor-defined process like EzBind.

namespace Ez.Binding
{
    /// <summary>
    /// Creates and owns named binds at runtime. Each bind refreshes its observers from a single
    /// source every LateUpdate. Names are unique keys, and removing a bind disposes it.
    /// </summary>
    public class EzBindLocalBinds : MonoBehaviour
    {
        /// Local binds dictionary. Accessor Only
        public Dictionary<string, Bind> LocalBinds => localBinds;

        // Related bind data to serialize on the editor and create the binds on runtime
        public List<BindData> localBindsData;

        // Update event which is invoked on the binds (LateUpdate)
        protected UnityEvent onUpdate = new UnityEvent();
        // Local dictionary of binds
        protected Dictionary<string, Bind> localBinds = new Dictionary<string, Bind>();

        /// <summary>
        /// Adds a new local bind from Bind Name.
        /// <para/>
        /// Returns a created Bind.
        /// </summary>
        public Bind AddLocalBind (string newBindName)
        {
            Bind newBind = new Bind(newBindName);
            // On failure the new Bind is dropped and null is returned. Callers must null-check
            // before using it.
            if (!AddLocalBind(newBind)) 
            { return null; }
            return newBind;
        }

        /// <summary>
        /// Adds a new local bind from Bind Name and a specific initial Bind Value.
        /// <para/>
        /// Returns a created Bind.
        /// </summary>
        public Bind AddLocalBind(string newBindName, object newBindValue)
        {
            Bind newBind = new Bind(newBindName, newBindValue);
            if (!AddLocalBind(newBind))
            { return null; }
            return newBind;
        }

        /// <summary>
        /// Adds a new local bind from Bind Name
        /// and a event to the Bind On Value Changed event invokation list.
        /// <para/>
        /// Returns a created Bind.
        /// </summary>
        public Bind AddLocalBind (string newBindName, UnityEvent onValueChanged)
        {
            Bind newBind = new Bind(newBindName, onValueChanged);
            if (!AddLocalBind(newBind)) 
            { return null; }
            return newBind;
        }

        /// <summary>
        /// Adds a new local bind from Bind Name, a specific initial Bind Value
        /// and a event to the Bind On Value Changed event invokation list.
        /// <para/>
        /// Returns a created Bind.
        /// </summary>
        public Bind AddLocalBind (string newBindName, object newBindValue, UnityEvent onValueChanged)
        {
            Bind newBind = new Bind(newBindName, newBindValue, onValueChanged);
            if (!AddLocalBind(newBind)) 
            { return null; }
            return newBind;
        }

        /// <summary>
        /// Adds a new local bind from Bind Name, a specific initial Bind Value
        /// and a event to the Bind On Value Changed event invokation list.
        /// <para/>
        /// Only returns true if success.
        /// </summary>
        private bool AddLocalBind (Bind newBind)
        {
            try
            {
                // Dictionary.Add throws on a duplicate name (ArgumentException) or a null name
                // (ArgumentNullException). Both are logged and turned into false, so bind names
                // stay unique.
                localBinds.Add(newBind.name, newBind);
            }
            catch (Exception e)
            {
                Debug.LogError("[Ez]" + "[LocalBind] on " + this.name + " - Error when adding a new bind named \"" + newBind.name + "\" : " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes a local bind from the Local Binds dictionary and disposes of all their observers.
        /// </summary>
        public void RemoveLocalBind (string bindName)
        {
            if (localBinds.TryGetValue(bindName, out var bind))
            {
                // The bind leaves the dictionary before Dispose runs, so it can no longer be found
                // even if Dispose throws.
                localBinds.Remove(bindName);
                bind.Dispose();
            }
        }

        /// <summary>
        /// Removes a local bind from the Local Binds dictionary and disposes of all their observers.
        /// </summary>
        public void RemoveLocalBind(Bind bind)
        {
            // The lookup is by name, so this removes and disposes whatever bind is stored under
            // bind.name. A null bind throws NullReferenceException.
            if (localBinds.TryGetValue(bind.name, out var storedBind))
            {
                localBinds.Remove(bind.name);
                storedBind.Dispose();
            }
        }

        /// <summary>
        /// Adds a new observer to the local bind dictionary.
        /// Returns a new referenced variable, on success. Else return null.
        /// </summary>
        public ReferencedVariable AddObserverToLocalBind(Bind bind, UnityEngine.Object parent, string observerName)
        {
            if (bind == null) { return null; }
            // The observer is tied to the bind by name. It is returned only if the bind accepts
            // it; otherwise it is discarded and null is returned.
            ReferencedVariable refVar = new ReferencedVariable(bind.name, parent, observerName);
            if (!bind.AddObserver(refVar)) { return null; }
            return refVar;
        }

        /// <summary>
        /// Adds a new observer to the local bind dictionary.
        /// Returns a new referenced variable, on success. Else return null.
        /// </summary>
        public ReferencedVariable AddObserverToLocalBind(string bindName, UnityEngine.Object parent, string observerName)
        {
            Bind bind = FindLocalBindByName(bindName);
            if( bind == null) { return null; }
            return AddObserverToLocalBind(bind, parent, observerName);
        }

        /// <summary>
        /// Adds an existing observer to the local bind dictionary.
        /// Returns true, on success. Else return false.
        /// </summary>
        public bool AddObserverToLocalBind(Bind bind, ReferencedVariable observerVar)
        {
            if (bind == null) { return false; }
            return bind.AddObserver(observerVar);
        }

        /// <summary>
        /// Adds an existing observer to the local bind dictionary.
        /// Returns true, on success. Else return false.
        /// </summary>
        public bool AddObserverToLocalBind(string bindName, ReferencedVariable observerVar)
        {
            Bind bind = FindLocalBindByName(bindName);
            if (bind == null) { return false; }
            return AddObserverToLocalBind(bind, observerVar);
        }

        /// <summary>
        /// Sets a new source referenced variable (if bind has no source).
        /// Returns referenced variable, on success. Else return null.
        /// </summary>
        public ReferencedVariable AddSourceToLocalBind(Bind bind, UnityEngine.Object parent, string sourceName)
        {
            if (bind == null) { return null; }
            // Returns null when the bind refuses the source, for example when it already has one.
            ReferencedVariable refVar = new ReferencedVariable(bind.name, parent, sourceName);
            if (!bind.AddSourceVariable(refVar)) { return null; }
            return refVar;
        }

        /// <summary>
        /// Sets a new source referenced variable (if bind has no source).
        /// Returns referenced variable, on success. Else return null.
        /// </summary>
        public ReferencedVariable AddSourceToLocalBind(string bindName, UnityEngine.Object parent, string observerName)
        {
            Bind bind = FindLocalBindByName(bindName);
            if (bind == null) { return null; }
            return AddSourceToLocalBind(bind, parent, observerName);
        }

        /// <summary>
        /// Sets an existing source referenced variable (if bind has no source).
        /// Returns true, on success. Else return false.
        /// </summary>
        public bool AddSourceToLocalBind(Bind bind, ReferencedVariable sourceVar)
        {
            if (bind == null) { return false; }
            return bind.AddSourceVariable(sourceVar);
        }

        /// <summary>
        /// Sets an existing source referenced variable (if bind has no source).
        /// Returns true, on success. Else return false.
        /// </summary>
        public bool AddSourceToLocalBind(string bindName, ReferencedVariable sourceVar)
        {
            Bind bind = FindLocalBindByName(bindName);
            if (bind == null) { return false; }
            return AddSourceToLocalBind(bind, sourceVar);
        }

        /// <summary>
        /// Finds a local bind instance from the local binds dictionary.
        /// <para/>
        /// Returns found local bind.
        /// </summary>
        public Bind FindLocalBindByName(string bindName)
        {
            // A null bindName throws ArgumentNullException from TryGetValue rather than returning
            // null.
            if (localBinds.TryGetValue(bindName, out var bind))
            {
                return bind;
            }

            return null;
        }

        /// <summary>
        /// Removes an observer from a Bind instance referencing it.
        /// </summary>
        public bool RemoveObserverFromLocalBind(Bind bind, ReferencedVariable refVar)
        {
            if (bind == null || refVar == null) { return false; }
            return bind.RemoveObserver(refVar);
        }

        /// <summary>
        /// Removes an observer from a Bind instance referencing it.
        /// </summary>
        public bool RemoveObserverFromLocalBind(string bindName, ReferencedVariable refVar)
        {
            // An unknown name gives a null bind, which the overload above turns into false.
            return RemoveObserverFromLocalBind( FindLocalBindByName(bindName), refVar);
        }

        /// <summary>
        /// Adds a new listener to the Bind event list on value changed.
        /// </summary>
        public void AddListenerToLocalBind(Bind bind, UnityAction listener)
        {
            // The bind must not be null. Use the name overload when a missing bind should yield
            // false.
            bind.AddListener(listener);
        }

        /// <summary>
        /// Adds a new listener to the Bind event list on value changed.
        /// </summary>
        public bool AddListenerToLocalBind(string bindName, UnityAction listener)
        {
            Bind bind = FindLocalBindByName(bindName);
            if (bind != null)
            {
                AddListenerToLocalBind(bind, listener);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes a listener to the Bind event list on value changed.
        /// </summary>
        public void RemoveListenerFromLocalBind(Bind bind, UnityAction listener)
        {
            // The bind must not be null. Use the name overload when a missing bind should yield
            // false.
            bind.RemoveListener(listener);
        }

        /// <summary>
        /// Removes a listener to the Bind event list on value changed.
        /// </summary>
        public bool RemoveListenerFromLocalBind(string bindName, UnityAction listener)
        {
            Bind bind = FindLocalBindByName(bindName);
            if (bind != null)
            {
                RemoveListenerFromLocalBind(bind, listener);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Awake runs once per instance, and the data list is cleared after use. A pooled object
        /// that is disabled and re-enabled keeps its binds and does not rebuild them. Changing
        /// localBindsData at runtime has no effect.
        /// </summary>
        void Awake()
        {
            // Create starter binds
            CreateBinds();
            // Cleanup the created binds data list (no longer necessary, as binds are created)
            localBindsData = null;
        }

        private void LateUpdate()
        {
            // One shared event drives every bind created by this component, so binds stop
            // refreshing while it is disabled.
            onUpdate.Invoke();
        }

        void CreateBinds()
        {
            // Operates and create binds if there are any to process
            if(localBindsData != null && localBindsData.Count > 0)
            {
                Bind localBind;
                ReferencedVariable sourceOrObserverVariable = null;
                object referenceHolder;

                // Read every bind data
                for (int i = 0; i < localBindsData.Count; i++)
                {
                    // Skip if not valid
                    if (string.IsNullOrEmpty(localBindsData[i].bindName) || localBindsData[i].bindName.Equals("UnnamedLocalBind"))
                    { continue; }

                    // Create new bind from bind data
                    localBind = AddLocalBind(localBindsData[i].bindName, localBindsData[i].OnValueChanged);
                    // A duplicate or rejected name has already been logged by AddLocalBind. The
                    // whole entry is skipped, so its source and observers are never attached, and
                    // the bind that was registered first under that name keeps its own.
                    if(localBind == null)
                    {
                        continue;
                    }

                    // Use the EzBindLocalBinds Update in the Bind
                    localBind.ChangeBindUpdateEvent(onUpdate);

                    // Reset var flag
                    bool skip = false;

                    // Create source variable, if bind data is valid
                    if (!localBindsData[i].source.useScriptableObject && localBindsData[i].source.gameObject != null && localBindsData[i].source.component != null &&
                        !string.IsNullOrEmpty(localBindsData[i].source.variableName) && !localBindsData[i].source.variableName.Equals("None"))
                    {
                        // Checks if variable holder adds references, and in affirmative case
                        if(EzBind.GetHolderReferenceIfExists(localBindsData[i].source, localBindsData[i].source.component, out referenceHolder))
                        {
                            // The holder and variable names must each hold at least one space;
                            // only the second space-separated token is used, so "first second"
                            // yields "second". A name with no space throws
                            // IndexOutOfRangeException, which nothing here catches, so the
                            // remaining bind data is not processed.
                            sourceOrObserverVariable = skip ? sourceOrObserverVariable : new ReferencedVariable(localBind.name, localBindsData[i].source.gameObject, referenceHolder, localBindsData[i].source.holderName.Split(' ')[1], localBindsData[i].source.variableName.Split(' ')[1]);
                            AddSourceToLocalBind(localBind, sourceOrObserverVariable);
                        }
                        else
                        {
                            // The result is ignored. A source the bind rejects leaves the bind
                            // without a source, but its observers are still added below.
                            AddSourceToLocalBind(localBind, localBindsData[i].source.component, localBindsData[i].source.variableName.Split(' ')[1]);
                        }
                    }
                    else if (localBindsData[i].source.useScriptableObject && localBindsData[i].source.scriptableObject != null &&
                        !string.IsNullOrEmpty(localBindsData[i].source.variableName) && !localBindsData[i].source.variableName.Equals("None"))
                    {
                        // Checks if variable holder adds references, and in affirmative case
                        if (EzBind.GetHolderReferenceIfExists(localBindsData[i].source, localBindsData[i].source.scriptableObject, out referenceHolder))
                        {
                            sourceOrObserverVariable = skip ? sourceOrObserverVariable : new ReferencedVariable(localBind.name, localBindsData[i].source.scriptableObject, referenceHolder, localBindsData[i].source.holderName.Split(' ')[1], localBindsData[i].source.variableName.Split(' ')[1]);
                            AddSourceToLocalBind(localBind, sourceOrObserverVariable);
                        }
                        else
                        {
                            AddSourceToLocalBind(localBind, localBindsData[i].source.scriptableObject, localBindsData[i].source.variableName.Split(' ')[1]);
                        }
                    }

                    // Create observer variables, if any observer is valid
                    if (localBindsData[i].observers != null && localBindsData[i].observers.Count > 0)
                    {
                        for (int o = 0; o < localBindsData[i].observers.Count; o++)
                        {
                            // Reset var flag
                            skip = false;

                            // Create observer variable, if bind data is valid
                            if (!localBindsData[i].observers[o].useScriptableObject && localBindsData[i].observers[o].gameObject != null && localBindsData[i].observers[o].component != null &&
                                !string.IsNullOrEmpty(localBindsData[i].observers[o].variableName) && !localBindsData[i].observers[o].variableName.Equals("None"))
                            {
                                // Checks if variable holder adds references, and in affirmative case
                                if (EzBind.GetHolderReferenceIfExists(localBindsData[i].observers[o], localBindsData[i].observers[o].component, out referenceHolder))
                                {
                                    sourceOrObserverVariable = skip ? sourceOrObserverVariable : new ReferencedVariable(localBind.name, localBindsData[i].observers[o].gameObject, referenceHolder, localBindsData[i].observers[o].holderName.Split(' ')[1], localBindsData[i].observers[o].variableName.Split(' ')[1]);
                                    AddObserverToLocalBind(localBind, sourceOrObserverVariable);
                                }
                                else
                                {
                                    AddObserverToLocalBind(localBind, localBindsData[i].observers[o].component, localBindsData[i].observers[o].variableName.Split(' ')[1]);
                                }
                            }
                            else if (localBindsData[i].observers[o].useScriptableObject && localBindsData[i].observers[o].scriptableObject != null &&
                                !string.IsNullOrEmpty(localBindsData[i].observers[o].variableName) && !localBindsData[i].observers[o].variableName.Equals("None"))
                            {
                                // Checks if variable holder adds references, and in affirmative case
                                if (EzBind.GetHolderReferenceIfExists(localBindsData[i].observers[o], localBindsData[i].observers[o].scriptableObject, out referenceHolder))
                                {
                                    sourceOrObserverVariable = skip ? sourceOrObserverVariable : new ReferencedVariable(localBind.name, localBindsData[i].observers[o].scriptableObject, referenceHolder, localBindsData[i].observers[o].holderName.Split(' ')[1], localBindsData[i].observers[o].variableName.Split(' ')[1]);
                                    AddObserverToLocalBind(localBind, sourceOrObserverVariable);
                                }
                                else
                                {
                                    AddObserverToLocalBind(localBind, localBindsData[i].observers[o].scriptableObject, localBindsData[i].observers[o].variableName.Split(' ')[1]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
