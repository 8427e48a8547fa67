using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dropdown is public so it can be assigned in the Inspector.
/// </summary>
public class DropdownSelect : MonoBehaviour
{
    public Dropdown dropdown;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
