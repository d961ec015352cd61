/*
 * Declares TestShit, a component with no members or behaviour.
 */
using UnityEngine;

public class TestShit : MonoBehaviour
{
}
