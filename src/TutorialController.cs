/*
 * Shows a one-time tutorial. A PlayerPrefs key named TutorialName marks it as done, and Show hides
 * the object if that key exists. Step 1 writes the key and hides the tutorial.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour 
{
    public string TutorialName;
    public bool Active = false;
    int _step;
    public int Step
    {
        get { return _step; }
        set
        {
            // Setting Step always runs Action, even when the value does not change.
            _step = value;
            Action();
        }
    }

    public void Show()
    {
        Active = !PlayerPrefs.HasKey(TutorialName);
        if (!Active)
        {
            gameObject.SetActive(false);
            return;
        }
        Step = 0;
    }

    public void NextStep()
    {
        _step++;
        Action();
    }

    public void Action()
    {
        switch (_step)
        {
            case 0:
                gameObject.SetActive(true);
                break;
            // Only steps 0 and 1 do anything; higher steps leave the object as it is.
            case 1:
                PlayerPrefs.SetInt(TutorialName, 1);
                gameObject.SetActive(false);
                break;
        }
    }
}
