// Stands in for the Google Cardboard SDK's CardboardHead (head tracking of its object); src only
// keeps a reference to it.
using UnityEngine;

public class CardboardHead : MonoBehaviour {
}
