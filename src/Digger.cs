using UnityEngine;
using UniRx;
using UniRx.Triggers;
/// <summary>
/// A digger that digs the ground and fills it with dirt.
/// </summary>
[RequireComponent(typeof(ObservableUpdateTrigger))]
public class Digger : MonoBehaviour {
	
	[SerializeField] private Transform _transformToFollow;
	[SerializeField] private GameObject _effectPF;
	/// <summary>
	/// Triggers for determining the length and position parameter for the digging spot.
	/// </summary>
	[SerializeField] private ObservableTrigger2DTrigger _destroyTriggerEnd, _destroyTriggerStart, _groundTrigger;

	private const string kEffectLayerName = "DigEffect";

	/// <summary>
	/// The player control for this instance.
	/// </summary>
	private IPlayerControl  _playerControl;
	/// <summary>
	/// The update observable from the controller.
	/// </summary>
	private IObservable <Unit> _updateObservable;
	/// <summary>
	/// The pool.
	/// </summary>
	private ObjectScrollingPool _pool;
	/// <summary>
	/// The scrolling group.
	/// </summary>
	private ObjectGroupScrolling _scrollingGroup;
	/// <summary>
	/// The id of the target layer.
	/// </summary>
	private int _targetLayerID;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		_targetLayerID = LayerMask.NameToLayer (kEffectLayerName);
		_updateObservable = GetComponent <ObservableUpdateTrigger>().UpdateAsObservable();
		_pool = GetComponent <ObjectScrollingPool> ();
		_scrollingGroup = GetComponent <ObjectGroupScrolling> ();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		
	}

	/// <summary>
	/// Sets the follow transform.
	/// </summary>
	/// <param name="t">T.</param>
	public void SetFollowTransform(Transform t)
	{
		_transformToFollow = t;
	}

	/// <summary>
	/// The various observable emit states.
	/// </summary>
	private enum EffectState
	{
		keActive, //< State producing an Update event.
		keInActive //< No Update event is produced.
	}

	/// <summary>
	/// Sets the triggers necessary to start, end, and enable the effect.
	/// </summary>
	/// <param name="start">Start the effect.</param>
	/// <param name="end">End the effect.</param>
	/// <param name="ground">Ground Digging Area.</param>
	public void setTriggers(ObservableTrigger2DTrigger start, ObservableTrigger2DTrigger end, ObservableTrigger2DTrigger ground)
	{
		_destroyTriggerStart = start;
		_destroyTriggerEnd = end;
		_groundTrigger = ground;

		//Whenver a trigger event happens an object is recycled
		_destroyTriggerStart.OnTriggerEnter2DAsObservable().Merge(_destroyTriggerEnd.OnTriggerExit2DAsObservable())
			.Where(x=>x.gameObject.layer == _targetLayerID)
			.Do(x=>x.gameObject.SetActive(false))
			.Select(x=>x.gameObject.GetComponent<Scrolling>())
			.Do(x=>x.SetScrollState(ScrollState.eScrollState_Stop))
			.Subscribe(x=>_pool.Add(x)).AddTo(gameObject);

		//The effect is created when the collider on the player is triggered
		_updateObservable.Zip (DigObservable (), (unit, st) => st)
			.Where (st => st == EffectState.keActive)
			.Subscribe (_ => {
				AddDigEffect();
			}).AddTo(gameObject);

	}

	private bool IsRequiredLayer(Collider2D coll)
	{
		return coll.gameObject.layer == _transformToFollow.gameObject.layer;
	}

	/// <summary>
	/// Digs the observable.
	/// </summary>
	/// <returns>The observable.</returns>
	private IObservable<EffectState> DigObservable()
	{
	
		return _groundTrigger.OnTriggerEnter2DAsObservable()
			.Where(IsRequiredLayer)
			.Select(_=>EffectState.keActive)
			.Merge(_groundTrigger.OnTriggerStay2DAsObservable()
				.Where(IsRequiredLayer)
				.Select(_=>EffectState.keActive),
				_groundTrigger.OnTriggerExit2DAsObservable()
				.Where(IsRequiredLayer)
				.Select(_=>EffectState.keInActive));
	}

	/// <summary>
	/// Adds the dig effect.
	/// </summary>
	void AddDigEffect()
	{
		var obj = _pool.Get();
		if (obj == null) {
			GameObject prefab = Instantiate (_effectPF);
			_pool.Add (SetScrollParams (prefab.GetComponent <Scrolling>()));
			obj = _pool.Get ();
		}
		obj.gameObject.SetActive (true);

		var objTransform = obj.gameObject.transform;
		objTransform.parent = gameObject.transform;
		objTransform.position = _transformToFollow.position;
		objTransform.rotation = _transformToFollow.rotation;
		//If we recycle object, need to take into account whether or not the main scroll is stopped
		obj.SetScrollState(_scrollingGroup.GetScrollState());
	}

	/// <summary>
	/// Sets the scroll parameters.
	/// </summary>
	/// <returns>The scroll parameters.</returns>
	/// <param name="x">The x coordinate.</param>
	private Scrolling SetScrollParams(Scrolling x)
	{
		x.SetScrollSpeed(_scrollingGroup.GetScrollSpeed ());
		x.SetScrollExtents (_scrollingGroup.GetScrollExtents ());
		return x;
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		_pool.ForEach (PoolType.eUsed, x=>{
			x.gameObject.SetActive(false);
		});
		_pool.ReleaseAll();
	}
}
