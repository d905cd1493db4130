/*
 * Contract for a signal-numbered transition that validates against an EventRegister.
 */
namespace EvlaVex
{
    public interface IStateTransition
    {
        #region Public Abstract Methods and Properties

        int Signal { get; }
        bool Validate( EventRegister handle );

        #endregion
    }
}
