using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UniRx.Triggers;

public class ObjectScrolling : Scrolling
{
    public float _repeatX = 0f;

    void Start()
    {
		_repeatX = 0;

		OnReset().Subscribe(_ => 
        {
            _repeatX = 0;
			_updateAction = null;			
		});
	}

	void Update()
	{        
        if (GetScrollState() == ScrollState.eScrolling && GetScrollExtents() != Vector3.zero)
		{
            var extentsX = GetScrollExtents().x * 2;
            var newRepeatXPos = Mathf.Repeat(_repeatX + Time.smoothDeltaTime * GetScrollSpeed(), extentsX);

			// don't adjust anything when _repeatX == 0, since
			// transform.ResetRotation at start- hence this function call
			// of _repeatX = 0.			
			if (_repeatX > 0f)
			{
                var trans = newRepeatXPos - _repeatX;
                var move = Vector3.right * trans;

                var retRotation = gameObject.transform.rotation.eulerAngles;

                gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);

                gameObject.transform.Translate(move);

                gameObject.transform.rotation = Quaternion.Euler(retRotation);

                // tell any objects listening for the update event that the scroll object has moved
                if (_updateAction != null)
                {
                    _updateAction(gameObject, trans);
					_updateAction = null;
				}
			}

            _repeatX = newRepeatXPos;
		}
	}
}
