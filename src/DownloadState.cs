/*
 * Lists the four states of a download, from not started through completion or error.
 */
using UnityEngine;

public enum DownloadState { NotStarted, Downloading, Completed, Error };
