/*
 * Defines how add-ins talk to the user through dialogs. InfoMessage, WarnMessage and both
 * ErrorMessage overloads only notify and return nothing, while Ask is the one call that returns
 * the user's choice as an InteractionResult. Every call takes an optional title that defaults to
 * null, and Ask can also be flagged as a warning, which defaults to false. One ErrorMessage
 * overload carries an Exception alongside the text.
 */
using System;
namespace FENLEVEL.VC.Common.Service.Message
{
    /// <summary>
    /// Extends IDisposable, so the code that creates an implementation owns it and should dispose
    /// it after its last dialog.
    /// </summary>
    public interface IMessageService : IDisposable
    {

        /// <summary>
        /// Pops a message
        /// </summary>
        /// <param name="message">the message to display to the user</param>
        /// <param name="qType">the type of question the user must answer</param>
        /// <param name="title">the title of the message box. if not specified the Assemblies name is used</param>
        /// <param name="isWarning">Optional param to display warning</param>
        InteractionResult Ask(string message, QuestionType qType, string title = null, bool isWarning = false);
        /// <summary>
        /// Simple message for the user
        /// </summary>
        /// <param name="message">the message to display to the user</param>
        /// <param name="title">the title of the message box. if not specified the Assemblies name is used</param>
        void InfoMessage(string message, string title = null);
        /// <summary>
        /// Warning message for the user
        /// </summary>
        /// <param name="message">the message to display to the user</param>
        /// <param name="title">the title of the message box. if not specified the Assemblies name is used</param>
        void WarnMessage(string message, string title = null);
        /// <summary>
        /// Error message for the user
        /// </summary>
        /// <param name="message">the message to display to the user</param>
        /// <param name="title">the title of the message box. if not specified the Assemblies name is used</param>
        void ErrorMessage(string message, Exception ex, string title = null);
        /// <summary>
        /// Error message for the user
        /// </summary>
        /// <param name="message">the message to display to the user</param>
        /// <param name="title">the title of the message box. if not specified the Assemblies name is used</param>
        void ErrorMessage(string message, string title = null);
    }
}
