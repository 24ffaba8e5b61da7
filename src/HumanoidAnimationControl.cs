/// <summary>
/// Animation control of a humanoid character; MovingMetricsHelper tests for it to turn on the
/// weapon platform angle. No character prefab carries it, so it adds nothing to its base.
/// </summary>
public class HumanoidAnimationControl : PlayerAnimationControl
{
}
