/// <summary>
/// A value that moves toward the input at rate attack, returns toward 0 at rate decay, and is
/// clamped while input is applied.
/// </summary>
[System.Serializable]
public class Momentum
{
    public float current = 0.0f;					// The current value representing the momentum
    public float minValue = -1.0f;					// The minimum value for this momentum
    public float maxValue = 1.0f;					// The maximum value for this momentum
    public float attack = 1.0f;			// The attack (how fast do we reach max when a value is given)
    public float decay = 1.0f;			// The decay (how fast does the momentum go back to 0)

    public Momentum()
    {
        minValue = -1.0f;
        maxValue = 1.0f;
        attack = 1.0f;
        decay = 1.0f;
    }

    public Momentum( float minValue, float maxValue, float attack, float decay )
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
        this.attack = attack;
        this.decay = decay;
    }

    /// <summary>
    /// Sets the value directly, clamped, without using attack.
    /// </summary>
    public void UpdateValue( float inputVal )
    {
        current = UnityEngine.Mathf.Clamp(inputVal, minValue, maxValue);
    }

    /// <summary>
    /// With attack 1 and deltaTime 0.1, an input of 1 raises 0 to 0.1. With input 0 and decay 1,
    /// 0.05 falls to 0 and never overshoots it.
    /// </summary>
    public float GetValue( float inputVal, float deltaTime )
    {
        // Update momentum based on deltaTime and input value
        if ( inputVal == 0 )
        {
            // We have stopped pressing a key, so we should return to a null stance
            if ( UnityEngine.Mathf.Sign( current ) > 0 )
                current = UnityEngine.Mathf.Max( 0, current - (decay * deltaTime) );				// Always return UP to 0
            else
                current = UnityEngine.Mathf.Min( 0, current + (decay * deltaTime) );				// Always return DOWN to 0
        }
        else
        {
            // Calculate the current momentum status
            current = UnityEngine.Mathf.Clamp( current + (inputVal * deltaTime * attack), minValue, maxValue );
        }

        // Return the momentum
        return current;
    }
}
