/*
 * Lists the four compass facings a tile can have: north, west, south and east.
 */
using UnityEngine;

public enum TileOrientation { North, West, South, East };
