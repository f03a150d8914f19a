public interface IPlayerAnimation
{
	void SetActionTimeScale(float ts);
}
