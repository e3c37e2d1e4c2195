/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class LootBox : MonoBehaviour
{
    
}
