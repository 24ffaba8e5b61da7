/*
 * A screen that compares a typed password with the room password a caller supplies. A match asks
 * the NetworkLauncher to join. A mismatch flashes the input field red, fading back to its normal
 * color over 0.5 s. FindComponents routes the field's end-edit event to EnterPassword and caches
 * the field's starting color.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerUIPasswordCheck : UISingleScreenBase
{

    Color wrongPasswordColor = new Color(255, 0, 0);
    public InputField passwordInputField;
    string roomPassword;
    string enteredPassword;
    NetworkLauncher networkLauncher;
    Image inputFieldImage;
    Color defaultColor;
    float flasShowTime;
    float flasMaxShowTime = 0.5f;

    protected override void ActionsOnActivation()
    {
        inputFieldImage.color = defaultColor;
        // Activation clears the room password too, so SetPassword has to be called after the
        // screen is activated.
        passwordInputField.text = null;
        roomPassword = null;
        enteredPassword = null;
    }

    protected override void ActionsOnDeactivation()
    {
    }

    public void SetPassword(string newPassWord)
    {
        roomPassword = newPassWord;
    }

    public void EnterPassword(string passWord)
    {
        enteredPassword = passWord;
    }

    public void CheckPassword()
    {
        // Plain string equality; if neither password was set, both are null and compare equal.
        if (enteredPassword == roomPassword)
        {
            networkLauncher.JoinRoomWithPassword();
        }
        else
        {
            StartCoroutine(WrongPasswordVisualisationCor());
        }
    }

    protected System.Collections.IEnumerator WrongPasswordVisualisationCor()
    {
        flasShowTime = 0;
        while (flasShowTime < flasMaxShowTime)
        {
            // At 0.25 s the field is halfway between the flash color and its default.
            inputFieldImage.color = Color.Lerp(wrongPasswordColor, defaultColor, flasShowTime / flasMaxShowTime);
            flasShowTime += Time.deltaTime;
            yield return null;
        }

        inputFieldImage.color = defaultColor;

        yield break;
    }


    protected override void FindComponents()
    {
        base.FindComponents();
        InputField.SubmitEvent actionPSW = new InputField.SubmitEvent();
        actionPSW.AddListener(EnterPassword);
        // Replaces the field's end-edit handlers, so the entered password updates only when
        // editing ends.
        passwordInputField.onEndEdit = actionPSW;

        networkLauncher = FindObjectOfType<NetworkLauncher>();
        inputFieldImage = passwordInputField.GetComponent<Image>();
        defaultColor = inputFieldImage.color;
    }

}
