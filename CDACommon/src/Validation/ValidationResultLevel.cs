/*
 * Declares two validation severities, Warning and Error, in that order.
 */
namespace CDACommon.Validation {
    public enum ValidationResultLevel {
        Warning,
        Error
    }
}
