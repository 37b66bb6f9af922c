/*
 * Handler for a report action that currently only logs a warning.
 */
using UnityEngine;

public class ReportHandler : MonoBehaviour
{
    public void SendReport()
    {
        Debug.LogWarning("SEND REPORT");
    }
}
