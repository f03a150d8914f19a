/*
 * Animates a text's RectTransform: Awake collapses it to zero scale, Start grows it over one
 * second while moving it up, and Refresh spins it 90 degrees around _axis.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TextSpiningWheelEffect : MonoBehaviour {
    [SerializeField]
    Text _currentText;
    
    [SerializeField]
    Text _nextText;

    RectTransform rt;
    Vector3 point;

    [SerializeField]
    Vector3 _axis = new Vector3(1, 0, 0);

    [SerializeField]
    float _angle = 10;

    void Awake () {
        point = Vector3.zero;
        rt = _currentText.GetComponent<RectTransform> ();
        rt.localScale = Vector3.zero;
    }

    public void Refresh () {

        LeanTween.rotateAround (rt, _axis, 90, 1f);
    }
    void Start () {
        // With a screen width of 800 the Y target is 800/8 + 0.1*800/4 = 120.
        LeanTween.moveY (rt, Screen.width / 8 + 0.1f * Screen.width / 4f, 1f).setEaseOutCubic ();
        LeanTween.scale (rt, Vector3.one, 1f).setEaseOutCubic ();
    }

    /// <summary>
    /// Pure helper; the parameter point hides the field of the same name, so the field is
    /// untouched.
    /// </summary>
    public Vector3 RotatePointAroundPivot (Vector3 point, Vector3 pivot, Vector3 angles) {
        Vector3 dir = point - pivot; // get point direction relative to pivot
        dir = Quaternion.Euler (angles) * dir; // rotate it
        point = dir + pivot; // calculate rotated point
        return point;
    }
    // Update is called once per frame
    void Update () {
    }
}
