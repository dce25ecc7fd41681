/*
 * Waits three seconds after the scene starts, then loads the StroyMode scene.
 */
using UnityEngine;
using System.Collections;

public class mainManager : MonoBehaviour
{
    void Start()
    {
        StartCoroutine("loading");
    }
    IEnumerator loading()
    {
        yield return new WaitForSeconds(3);
        Application.LoadLevel("StroyMode");
    }
}
