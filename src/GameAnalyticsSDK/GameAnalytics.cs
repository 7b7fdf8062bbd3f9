/*
 * Declares the GameAnalyticsSDK enumerations for error severity, resource flow, progression status
 * and gender. Each one starts with Undefined at value zero.
 */
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}
