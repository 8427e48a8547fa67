/*
 * Base for view models that feed a single DatabindingViewBehavior. register stores the view and
 * immediately calls UpdateAllValues, which each subclass implements by calling the protected
 * UpdateValue overloads. Those overloads forward the key and value to the view's overload of the
 * same type. Until register runs, every update is dropped.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Utilities;
using static Session;
using UnityEngine;

/// <summary>
/// Add this to a script which should observe a view and send it update values.
/// </summary>
public abstract class DatabindingViewModelBehavior : MonoBehaviour
{
    /// <summary>
    /// Holds at most one view, and a later register replaces it.
    /// </summary>
    protected DatabindingViewBehavior _observingViewBehavior;

    public abstract void UpdateAllValues();

    protected void UpdateValue(string key, string value)
    {
        // Unity's overloaded == also counts a destroyed view as null, so updates sent after the
        // view is gone are skipped.
        if (_observingViewBehavior == null)
            return;

        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, int value)
    {
        if (_observingViewBehavior == null)
            return;

        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, float value)
    {
        if (_observingViewBehavior == null)
            return;

        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, bool value)
    {
        if (_observingViewBehavior == null)
            return;

        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, Sprite value)
    {
        if (_observingViewBehavior == null)
            return;

        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, List<object> value)
    {
        if (_observingViewBehavior == null)
            return;

        _observingViewBehavior.UpdateValue(key, value);
    }

    /// <summary>
    /// The view should prepare its bindings before calling this, because UpdateAllValues pushes
    /// every value straight away.
    /// </summary>
    public void register(DatabindingViewBehavior observingViewBehavior)
    {
        _observingViewBehavior = observingViewBehavior;
        UpdateAllValues();
    }
}
