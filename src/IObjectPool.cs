public enum ObjectPoolEventObservable
{
	eWillRelease,
	eDidRelease,
	eWillAdd,
	eDidAdd
}

public enum PoolType
{
	eUsed,
	eFree
}

public interface IObjectPool<T>
{
}
