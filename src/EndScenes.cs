/*
 * Internal stages of an ending sequence: two fades, fireworks and a message.
 */
namespace Miner
{
    enum EndScenes
    {
        FadeToBlack,
        FadeFromBlack,  
        FireWorks,
        MessageDisplay
    }
}
