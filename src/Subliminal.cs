/*
 * Base component with empty Start and Update, from which TextSubliminal derives.
 */
using UnityEngine;

public class Subliminal : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
