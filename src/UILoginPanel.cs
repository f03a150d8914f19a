/*
 * Login panel whose OnLogin asks the login controller to sign in and hides the panel on either
 * result, handing a failure reason to GameHelpers.ShowLoginError.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UILoginPanel : UIPanel {

    [SerializeField]
    Text _loginDescriptionTxt;

    [SerializeField]
    LoginController _loginCtrl;
    
    public void OnLogin() {
        _loginCtrl.Login((res, reason) => {
            if (res)
                Hide();
            else { 
                Hide();
                GameHelpers.ShowLoginError(reason);
            }
        });
    }

    public void SetDescription(string desc) {
        _loginDescriptionTxt.text = desc;
    }
}
