/*
 * Lists the four states of an upload, from not started through completion or error.
 */
using UnityEngine;

public enum UploadState { NotStarted, Uploading, Completed, Error };
