namespace BEHEPCSMon.TimeCheck
{
    using System;

    /// <summary>
    /// The retry part of TimeCheckJob: runs an action and, while it throws, runs it again up to the
    /// given number of attempts. The last attempt's exception goes on to the caller.
    /// </summary>
    public partial class TimeCheckJob
    {
        private void DoWithRetry(Action action, int attempts)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception e) when (attempt < attempts)
                {
                    logger.Error(e, $"Attempt {attempt} of {attempts} failed, trying again.");
                }
            }
        }
    }
}
