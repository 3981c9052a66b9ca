/*
 * Runs document validation off the UI thread and delivers each report through the caller's
 * SynchronizationContext. Local requests go into a shared concurrent queue. A single background
 * thread drains it one item at a time in arrival order, is started on demand and exits once the
 * queue is empty. API requests each get a thread-pool work item instead. On both paths a failure
 * is reported and replaced by a non-validatable report, so the caller's callback still runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Threading;
using CDACommon.Document;
using CDACommon.Validation.Validators;
using FENLEVEL.VC.Common.Service.Message;

namespace CDACommon.Validation
{
    public static class DocumentValidator
    {
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so any "CCD" document passes, while "CCDA" passes only
        /// at version "2.1" or "1.1". For example, CCDA 2.0 gives false and CCD 2.0 gives true.
        /// </summary>
        public static bool CanValidate(ICdaDocument doc) => doc.Class == "CCDA" && (doc.DocumentVersion == "2.1" || doc.DocumentVersion == "1.1") || doc.Class == "CCD";

        public static void ApiValidate(ICdaDocument doc, SynchronizationContext context, Action<ValidationReport> validated)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Generate a validation report
                ValidationReport report = null;
                try
                {
                    report = new ReferenceValidatorAPI().GetSITEValidationReport(doc);
                }
                catch (Exception e)
                {
                    MessageService.ErrorMessage(e, "Error generating API validation report");
                    report = ValidationReport.GetNonValidatableReport(doc);
                }

                // Send blocks this pool thread until the callback has finished on the context's
                // thread.
                context.Send(_ => validated.Invoke(report), null);
            });
        }

        public static void QueueValidation(ICdaDocument doc, SynchronizationContext context, Action<ValidationReport> validated)
        {
            // Starts or restarts the worker before the check below, even for documents that will
            // not be queued.
            EnsureSetup();

            if (!CanValidate(doc))
            {
                // Rejected documents are never queued. Their callback is sent immediately, so it
                // runs before this method returns.
                context.Send(_ => validated.Invoke(ValidationReport.GetNonValidatableReport(doc)), null);
                return;
            }

            // Enqueuing and checking the worker under the lock the loop takes to decide it is done
            // means an item is never left behind by a worker that has just found the queue empty.
            lock (_queueLock)
            {
                _queue.Enqueue(new QueueItem(doc, context, validated));
                EnsureSetup();
            }
        }

        public static void CancelQueuedValidations()
        {
            QueueItem _;
            // Empties only the pending queue. An item the loop has already dequeued still
            // validates and calls back.
            while (_queue.TryDequeue(out _))
            {
            }
        }

        private static Thread _validationThread;
        private static void EnsureSetup()
        {
            // Don't set up twice, and restart the loop if it has ended
            if (_validationThread?.IsAlive == true) return;

            _validationThread = new Thread(ValidationLoop);
            _validationThread.Name = "C-CDA Document Validation Thread";
            // Background, so an idle or busy validation thread never keeps the process alive on
            // shutdown.
            _validationThread.IsBackground = true;
            _validationThread.Start();
        }

        private static void ValidationLoop()
        {
            // Loop until the queue is empty
            while (true)
            {
                // Wait a moment
                Thread.Sleep(loopSleepInterval);

                // See if there are any requests, and if not stop
                QueueItem req;
                lock (_queueLock)
                {
                    // Clearing the thread while the lock is held lets the next QueueValidation
                    // start a new worker even though this one has not yet ended.
                    if (!_queue.TryDequeue(out req))
                    {
                        _validationThread = null;
                        break;
                    }
                }

                try {
                    // Use schematron to validate the document
                    var validator = new SchematronValidator();
                    var svrl = validator.Validate(req.Doc);

                    // Create the validation report
                    var report = new ValidationReport(req.Doc, svrl);

                    // Use the UI thread to call back
                    req.Context.Send(_ => req.ValidatedCallback?.Invoke(report), null);
                }
                catch (Exception ex)
                {
                    MessageService.ErrorMessage("An error was encountered validating the document '" + req.Doc.Source + "'", ex, "Error Validating Document");

                    // The inner catch keeps an exception from the fallback delivery from leaving
                    // the thread unhandled.
                    try
                    {
                        req.Context.Send(_ => req.ValidatedCallback?.Invoke(ValidationReport.GetNonValidatableReport(req.Doc)), null);
                    }
                    catch (Exception ex2)
                    {
                        MessageService.ErrorMessage("An error was encountered raising the ValidatedCallback for the document '" + req.Doc.Source + "'.", ex2, "Error Raising ValidatedCallback");
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all callers. It is written from QueueValidation and read by the validation
        /// thread.
        /// </summary>
        private static ConcurrentQueue<QueueItem> _queue = new ConcurrentQueue<QueueItem>();
        /// <summary>
        /// Held while an item is queued and while the loop decides the queue is empty.
        /// </summary>
        private static readonly object _queueLock = new object();
        /// <summary>
        /// Milliseconds.
        /// </summary>
        private const int loopSleepInterval = 100;

        /// <summary>
        /// One pending request: the document, the context to call back on, and the callback.
        /// </summary>
        private class QueueItem
        {
            public ICdaDocument Doc { get; set; }
            public SynchronizationContext Context { get; set; }
            public Action<ValidationReport> ValidatedCallback { get; set;  }

            public QueueItem(ICdaDocument doc, SynchronizationContext context, Action<ValidationReport> validatedCallback)
            {
                Doc = doc;
                Context = context;
                ValidatedCallback = validatedCallback;
            }
        }
    }

    /// <summary>
    /// Outcome of a schematron run: the SVRL text and the IDs of the assertions that fired. The
    /// skipped form carries neither and only sets ValidationWasSkipped.
    /// </summary>
    public class SchematronResult
    {
        private List<string> _errorIDs;

        public string SvrlDocument { get; }
        public bool ValidationWasSkipped { get; }

        /// <summary>
        /// Create a new SchematronResult
        /// </summary>
        /// <param name="svrlDocument">The output of the Xslt transformation containing the set of errors / warnings</param>
        /// <param name="errorIDs">The IDs of the assertions that produced an error / warning message in the transformation</param>
        public SchematronResult(string svrlDocument, List<string> errorIDs)
        {
            SvrlDocument = svrlDocument;
            _errorIDs = errorIDs;
        }

        /// <summary>
        /// Create a SchematronResult object indicating that validation was not performed
        /// </summary>
        private SchematronResult(bool skipped)
        {
            ValidationWasSkipped = skipped;
        }

        /// <summary>
        /// Get a SchematronResult indicating that validation was not performed
        /// </summary>
        public static SchematronResult SkippedResult()
        {
            return new SchematronResult(true);
        }

        /// <summary>
        /// Check if this Schematron result contains an issue with a specific ID
        /// </summary>
        public bool IsErrorID(string id) => _errorIDs?.Contains(id) == true;
    }

}
