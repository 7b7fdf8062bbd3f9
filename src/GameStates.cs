/*
 * Lists the three game phases; Player checks for IN_GAME.
 */
using UnityEngine;

public enum GameStates{MAIN_MENU,IN_GAME,CONTINUE}
