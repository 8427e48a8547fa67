/*
 * Binds one TMP input field to the string that TextSubliminalsViewModel publishes. The binding is
 * prepared before registering with the view model, and the view model resends its value whenever
 * this view is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextSubliminalsViewBehaviorFlat : DatabindingViewBehavior
{
    public TextSubliminalsViewModel viewModel;
    [SerializeField] private DataBindingStringToTMPInput textSubliminals;

        // Start is called before the first frame update
        private void Start()
    {
        PrepareDataBindings();
        viewModel.register(this);
    }

    private void OnEnable()
    {
        viewModel.UpdateAllValues();
    }

    protected override void PrepareDataBindings()
    {
        databindings = new List<DataBindingBase>();
        databindings.Add(textSubliminals);
        InitDataBindings();
    }
    
   


}
