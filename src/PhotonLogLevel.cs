using UnityEngine;

/// <summary>
/// Ordered from least to most logging, so a level check can compare values: ErrorsOnly 0,
/// Informational 1, Full 2.
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>Will log errors only. Typically a lot is missing then and not very helpful.</summary>
    ErrorsOnly,

    /// <summary>This logs the most useful messages. Errors, essential info (e.g. rooms created) and message details. 
    /// This loglevel is useful to track the most recent game situations.</summary>
    Informational,

    /// <summary>A lot of information is logged, so the log file will become bigger. Try to avoid this level!
    /// Due to the sheer volume of messages, important information might be missed.</summary>
    Full
}
