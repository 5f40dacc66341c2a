/// <summary>
/// Quadratic ease-in; for example, 0 to 10 at t=0.5 gives 2.5.
/// </summary>
public class Interpolation
{
	public static float EaseIn(float start, float end, float t)
	{
		if (t == 0) {
			return start;
		}
		float t2 = t * t;
		return start + (end - start) * t2;
	}
}
