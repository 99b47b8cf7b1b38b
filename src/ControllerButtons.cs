/*
 * Names sixteen gamepad inputs: bumpers, face and menu buttons, directional pad, sticks and
 * triggers, each given an implicit value from 0.
 */
namespace Miner
{
    public enum ControllerButtons
    {
        BumperLeft,
        BumperRight,
        
        ButtonA,
        ButtonB,
        ButtonStart,
        ButtonBack,
        ButtonX,
        ButtonY,

        DPadUp, 
        DPadDown,
        DPadLeft, 
        DPadRight,

        StickLeft,
       StickRight,

       TriggerLeft,
       TriggerRight

       
    }
}
