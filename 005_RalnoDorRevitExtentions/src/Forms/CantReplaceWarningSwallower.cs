/*
 * Decides how Revit handles the failures raised in a transaction. It rolls the transaction back
 * when a failure has had three or more resolution attempts, with a dialog, or is CannotMakeTypeCB,
 * silently, and otherwise continues.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace RalnoDor.Revit.Extentions.Forms {
    public class CantReplaceWarningSwallower : IFailuresPreprocessor {
        /// <summary>
        /// Единоразовые предупреждения
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor) {
            IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();
            string transactionName = failuresAccessor.GetTransactionName();

            foreach (FailureMessageAccessor fma in failures) {
                // Counts the resolution types already tried for this failure, so repeated attempts
                // end in rollback.
                int c = failuresAccessor.GetAttemptedResolutionTypes(fma).Count;
                if (c >= 3) {
                    TaskDialog.Show("Error", "Cannot resolve failures - transaction will be rolled back.");
                    return FailureProcessingResult.ProceedWithRollBack;
                }

                FailureDefinitionId id = fma.GetFailureDefinitionId();
                if (id == BuiltInFailures.FamilyFailures.CannotMakeTypeCB) {
                    return FailureProcessingResult.ProceedWithRollBack;
                }
            }
            // Reached only when no failure triggered a rollback, including when there are none.
            return FailureProcessingResult.Continue;
        }
    }
}
