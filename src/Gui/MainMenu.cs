/*
 * Declares MainMenu, a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
}
