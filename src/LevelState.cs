/*
 * Lists the phases of a level: starting, playing, lost, won and paused.
 */
using UnityEngine;

public enum LevelState { Starting, Playing, Lost, Won, Paused };
