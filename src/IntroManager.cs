/*
 * Switches to MainScene once the left mouse button is released.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour
{
    void Update()
    {
        if(Input.GetMouseButtonUp( 0) )
        {
            Application.LoadLevel( "MainScene"  );
        }

    }
}
