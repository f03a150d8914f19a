/*
 * Recycles pooled scrolling objects across a range. A target-layer object leaving the end trigger
 * is stopped, hidden and returned to the pool, and a random free object is placed at the range
 * start or just after the last used one. Parent state changes can spawn the first object. Parent
 * resets either clear the pool or turn spawning off, so the parent stops once no active object
 * remains. SetRange must run first, because it supplies the start point and the trigger.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(Scrolling))]
[RequireComponent(typeof(ObjectScrollingPool))]
public class ObjectScrollingRangeLimiter : MonoBehaviour
{
	private Transform _scrollStart;
	private ObservableTrigger2DTrigger _scrollEndTrigger;

	[SerializeField] private string _targetObjectLayerName;
	[SerializeField] private float _addToEndErrorCorrection = 1f;
	[SerializeField] private bool _addOnStart;
	[SerializeField] private bool _addToTheEnd;

	private int _layerID = -1;
	private Scrolling _scrollingParent;
	private ObjectScrollingPool _objectPool;
	private bool _shouldSpawn = true;

	private void Start()
	{
		_layerID = LayerMask.NameToLayer(_targetObjectLayerName);
		_scrollingParent = GetComponent<Scrolling>();
		_objectPool = GetComponent<ObjectScrollingPool>();

		_scrollingParent.OnScrollStateChanged().Subscribe(OnStateChanged);

		_scrollingParent.OnReset().Do(endOfScroll => 
		{
			// An end-of-scroll reset stops refilling; any other reset returns every used object
			// and clears the pool.
			_shouldSpawn = (!endOfScroll);

			if (!endOfScroll)
			{
				_objectPool.ForEach(PoolType.eUsed, x => RemoveObject(x));
				_objectPool.ReleaseAll();
			}
		}).Subscribe();
	}

	public void SetRange(Transform start, ObservableTrigger2DTrigger endTrigger)
	{
		_scrollStart = start;
		_scrollEndTrigger = endTrigger;
				
		// AddTo ties this subscription to the lifetime of this component.
		_scrollEndTrigger.OnTriggerExit2DAsObservable().
						Subscribe(OnScrollEndTrigger).AddTo(this);
	}

	private void OnScrollEndTrigger(Collider2D c)
	{  
		// LayerMask.NameToLayer gives -1 for an unknown layer name, and no object is on layer -1.
		if (c.gameObject.layer == _layerID)
		{
			RemoveObject(c.gameObject.GetComponent<Scrolling>());
			
			if (_shouldSpawn)
				AddObject();
			else if (PoolActiveObjectCount(PoolType.eUsed) == 0)
			{
				_scrollingParent.SetScrollState(ScrollState.eScrollState_Stop);
				_objectPool.ReleaseAll();
			}
		}
	}

	private int PoolActiveObjectCount(PoolType type)
	{
		var retVal = 0;
		
		_objectPool.ForEach(type, x => 
		{
			// Inactive pooled objects are skipped, so only visible ones keep the scroll alive.
			if(x.gameObject.activeSelf)
				retVal++;
		});

		return retVal;
	}

	private void RemoveObject(Scrolling sc)
	{
		if (null != sc)
		{
			sc.SetScrollState(ScrollState.eScrollState_Stop);
			sc.gameObject.SetActive(false);
			_objectPool.Add(sc);
			sc.Reset();
		}
	}

	private void AddObject()
	{
		var spawnPosX = 0f;

		if (_objectPool.Count(PoolType.eFree) > 0)
		{
			if (_addToTheEnd && _objectPool.Count(PoolType.eUsed) > 0)
			{
				// The callback goes to the last used object and places the new one at that
				// object's x plus deltaX plus the sprite width minus the correction, e.g. 5 + 0.1
				// + 4 - 1 = 8.1.
				var last = _objectPool.Count(PoolType.eUsed);
				var obj = _objectPool.ObjectAt(PoolType.eUsed, last -1);
				var r = obj.GetComponent<SpriteRenderer>().bounds;
				
				obj.ScheduleInNextUpdate((x,deltaX) => 
				{
					UpdatePosition((x.transform.position.x + deltaX + 
						r.size.x - _addToEndErrorCorrection));
				});
			}
			else
			{
				spawnPosX = _scrollStart.position.x;
				UpdatePosition(spawnPosX); 
			}
		}		
	}

	private void UpdatePosition(float newX)
	{
		var obj = _objectPool.GetRandom();

		if (obj)
		{
			var v = obj.transform.position;

			// Only x changes, and the parent's state is copied so the new object scrolls along
			// with it.
			obj.transform.position = new Vector3(newX, v.y, v.z);
			obj.Reset();
			obj.gameObject.SetActive(true);
			obj.SetScrollState(_scrollingParent.GetScrollState());
		}
	}

	private void OnStateChanged(ScrollState state)
	{
        if (state == ScrollState.eScrollState_Normal && _addOnStart &&
            _objectPool.Count(PoolType.eUsed) == 0)
			AddObject();
	}
}
