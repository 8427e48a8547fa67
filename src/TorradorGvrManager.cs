/*
 * Only holds an inspector-assigned reference to the cardboard mode choice object.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TorradorGvrManager : MonoBehaviour
{
    [SerializeField]
    private GameObject cardboardModeChoiceGameObject;
}
