/*
 * Connects the subliminal settings form to a SubliminalSettingsViewModel: one field binding per
 * numeric setting, plus bindings that color input backgrounds from the view model's invalid flags.
 * The bindings are collected into the databindings list and initialised before the view registers
 * with the view model. Each enable asks the view model to push all current values again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubliminalSettingsViewFlat : DatabindingViewBehavior
{
    public SubliminalSettingsViewModel viewModel;

    [SerializeField] private DataBindingFloatToTMPInput StayTimeMin;
    [SerializeField] private DataBindingFloatToTMPInput StayTimeMax; 
    [SerializeField] private DataBindingFloatToTMPInput ScaleMin;
    [SerializeField] private DataBindingFloatToTMPInput ScaleMax;
    [SerializeField] private DataBindingFloatToTMPInput FadeTimeIn;
    [SerializeField] private DataBindingFloatToTMPInput FadeTimeOut;
    [SerializeField] private DataBindingFloatToTMPInput Opacity;
    [SerializeField] private DataBindingFloatToTMPInput Interval;

    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidStayTimeMin;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidStayTimeMax;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidScaleMin;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidScaleMax;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidFadeTimeIn;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidFadeTimeOut;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidOpacity;
    [SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidInterval;


    // Start is called before the first frame update
    private void Start()
    {
        // Bindings are prepared before register so the list is built when this view is attached to
        // the view model.
        PrepareDataBindings();
        viewModel.register(this);
    }

    private void OnEnable()
    {
        // On first activation OnEnable runs before Start, so this push precedes registration;
        // later re-enables refresh an already registered view.
        viewModel.UpdateAllValues();
    }

    protected override void PrepareDataBindings()
    {
        // The list is rebuilt on each call rather than appended to.
        databindings = new List<DataBindingBase>();

        databindings.Add(StayTimeMin);
        databindings.Add(StayTimeMax);
        databindings.Add(ScaleMin);
        databindings.Add(ScaleMax);
        databindings.Add(FadeTimeIn);
        databindings.Add(FadeTimeOut);
        databindings.Add(Opacity);
        databindings.Add(Interval);

        databindings.Add(InvalidStayTimeMin);
        databindings.Add(InvalidStayTimeMin);
        databindings.Add(InvalidStayTimeMax);
        databindings.Add(InvalidScaleMin);
        databindings.Add(InvalidScaleMax);
        databindings.Add(InvalidFadeTimeIn);
        databindings.Add(InvalidFadeTimeOut);
        databindings.Add(InvalidOpacity);
        databindings.Add(InvalidInterval);

        InitDataBindings();
    }



}
