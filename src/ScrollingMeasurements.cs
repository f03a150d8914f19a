/*
 * Adds distance tracking to Scrolling. While in the normal state, the distance grows each frame
 * and is published, and any reset of this component sets it back to zero.
 */
using UnityEngine;
using System;
using UniRx;

public class ScrollingMeasurements : Scrolling, IScrollingMeasurements
{
	private float _distanceMoved;
	private float _multiplier = 1f;
	private Subject<float> _onDistanceChanged = new Subject<float>();

	private void Start()
	{
		OnReset().Subscribe(_ => 
		{
			_distanceMoved = 0;
			_onDistanceChanged.OnNext(_distanceMoved);
		});
	}

	private void Update()
	{
		if (ScrollState.eScrollState_Normal == GetScrollState())
		{
			// Adds direction-adjusted speed times the unit for each second, e.g. speed 2, unit 0.5
			// and a 0.02 s frame add 0.02.
			_distanceMoved += Time.deltaTime * (GetScrollSpeed() * _multiplier);
			_onDistanceChanged.OnNext(_distanceMoved);
		}
	}

	public float GetScrolledDistance ()
	{
		return _distanceMoved;
	}

	public void SetUnitMeasurement(float unit)
	{
		_multiplier = unit;
	}

	public IObservable<float> OnDistanceTravelledChanged()
	{
		return _onDistanceChanged.AsObservable();
	}

	public void ResetMeasurements()
	{
		Reset();
	}
}
