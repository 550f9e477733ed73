/*
 * A one-member sound code enum and the callback signature that receives such a code.
 */
namespace App.Runtime
{
    public enum SoundCode
    {
        Default
    }

    public delegate void SoundCallback(SoundCode soundCode);
}
