/*
 * Callback types for custom functions and parameters, plus option flags for evaluation.
 */
using System;
using System.Collections.Generic;

namespace NCalc
{
    public delegate void EvaluateFunctionHandler(string name, FunctionArgs args, IDictionary<string, object> contextArguments);

    /// <summary>
    /// Each option is a distinct bit, so options combine with OR. None is 1 rather than 0.
    /// </summary>
    [Flags]
    public enum EvaluateOptions
    {
        None = 1,
        IgnoreCase = 2,
        NoCache = 4,
        IterateParameters = 8,
        RoundAwayFromZero = 16,
    }

    public delegate void EvaluateParameterHandler(string name, ParameterArgs args);
}
