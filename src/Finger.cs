/*
 * Sets a goal flag on the shared GameManagerOdang when something enters this trigger, choosing the
 * flag by this object's name or tag, and keeps the entering object for DisableCollide to pass to
 * CheckAnswer.
 */
using UnityEngine;

public class Finger : MonoBehaviour
{
    public GameManagerOdang gameManager;
    GameObject copyOden;

    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("isfinish- " + gameManager.isFinish);
        copyOden = other.gameObject;
        if (this.name == "LeftFinger")
        {
            gameManager.leftGoal = true;
        }
        else if (this.name == "RightFinger")
        {
            gameManager.rightGoal = true;
        }
        else if (this.tag == "middle")
        {
            Debug.Log("isfinish- " + gameManager.isFinish);
            // The middle trigger counts as a goal only while isFinish is false.
            if (gameManager.isFinish == false)
            {
                gameManager.middleGoal = true;
            }
            else
            {
                gameManager.middleNoGoal = true;
            }
        }

    }

    void DisableCollide()
    {
        gameManager.CheckAnswer(copyOden);
    }

}
