/*
 * Holds a scroller's speed, extents and state in serialized fields. Every setter call is announced
 * through UniRx subjects, which are exposed as read-only observables so other components can react
 * without polling. Reset changes no field and only emits whether it marks the end of scrolling.
 */
using UnityEngine;
using UniRx;
using System;

public class Scrolling : MonoBehaviour, IScrolling
{
	[SerializeField] private Vector3 _scrollExtents = Vector3.zero;
	[SerializeField] private float _scrollSpeed;
	[SerializeField] private ScrollState _scrollState = ScrollState.eScrollState_Stop;
	[SerializeField] private float _directionAndDampening = 1;
	
	private Subject<float> _onScrollSpeedChanged = new Subject<float>();
	private Subject<Vector3> _onScrollExtentsChanged = new Subject<Vector3>();
	private Subject<ScrollState> _onScrollStateChanged = new Subject<ScrollState>();
	private Subject<bool> _onReset = new Subject<bool>();

	protected Action<GameObject, float> _updateAction;

	public virtual void SetScrollSpeed(float newSpeed)
	{
		_scrollSpeed = newSpeed;
		_onScrollSpeedChanged.OnNext(_scrollSpeed);
	}

	public virtual float GetScrollSpeed()
	{
		// Effective speed applies the direction/dampening factor, e.g. 3 * -0.5 = -1.5. Speed
		// events carry the raw value instead.
		return (_scrollSpeed * _directionAndDampening);
	}

	public virtual void IncrementScrollSpeed(float increment)
	{
		_scrollSpeed = _scrollSpeed + increment;
		_onScrollSpeedChanged.OnNext(_scrollSpeed);
	}

	public virtual void SetScrollExtents(Vector3 extents)
	{
		_scrollExtents = extents;
		_onScrollExtentsChanged.OnNext(_scrollExtents);
	}

	public virtual Vector3 GetScrollExtents()
	{
		return _scrollExtents;
	}

	public virtual void SetScrollState(ScrollState state)
	{	
		// Emits even when the state is unchanged.
		_scrollState = state;
		_onScrollStateChanged.OnNext(_scrollState);
	}

	public void Reset(bool endOfScroll = false)
	{
		// The flag is the only payload; true is sent only when a caller passes it explicitly.
		_onReset.OnNext(endOfScroll);
	}

	public virtual ScrollState GetScrollState()
	{
		return _scrollState;
	}

	public IObservable<ScrollState> OnScrollStateChanged()
	{
		return _onScrollStateChanged.AsObservable();
	}

	public IObservable<float> OnScrollSpeedChanged()
	{
		return _onScrollSpeedChanged.AsObservable();
	}

	public IObservable<Vector3> OnScrollExtentsChanged()
	{
		return _onScrollExtentsChanged.AsObservable();
	}

	public IObservable<bool> OnReset()
	{
		return _onReset.AsObservable();
	}
	
	public void ScheduleInNextUpdate(Action<GameObject,float> action)
	{
		// Only one action is kept; a later call replaces it.
		_updateAction = action;
	}
}
