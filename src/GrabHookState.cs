namespace Miner
{
    /// <summary>
    /// notInUse is the resting state; the others describe the hook moving or attached.
    /// </summary>
    public enum GrabHookState
    {
        goingUp, //the hook is going up but the rod hasn't extended fully
        pullingUp, // the rope is retracting with or without boulder attached
        fallingDown, // the hook is loosing length
        attached, // the hook is firmly attached to a boulder
        notInUse // the hook is retracted and set to attch to a new boulder

    }
}
