/*
 * Lists the stages of a tileset download: not started, fetching the list, fetching tiles, complete
 * or error.
 */
using UnityEngine;

public enum TilesetDownloadState { NoDownloadStarted, DownloadingList, DownloadingTiles, DownloadComplete, Error };
