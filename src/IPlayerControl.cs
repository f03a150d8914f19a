public enum PlayerActionState
{
	kePlayerNone,
	kePlayerIdle,
	kePlayerJumping,
	kePlayerSliding,
	kePlayerDied
}

public interface IPlayerControl
{
	void Run();
	void Jump();
	void Slide();
	void Die();
	void SetJumpTime(float time);
	void SetFlyTime(float time);
	float GetJumpTime();
	float GetFlyTime();
	void ListenToControlInput(bool shouldListen);
	IObservable<PlayerActionState> OnActionStateChanged();
}
