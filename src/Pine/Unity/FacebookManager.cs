/*
 * Declares an empty MonoBehaviour that adds no fields or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Pine.Unity
{
    public class FacebookManager : MonoBehaviour
    {

    }
}
