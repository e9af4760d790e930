using UnityEngine;

/// <summary>
/// Tracks the Rigidbody mass of players touching this chunk on the parent Tile. Mass is added on
/// contact and removed on exit.
/// </summary>
public class Chunk : MonoBehaviour
{
    Tile ownerTile; //pola na jakich chodzi? dla metody z niej

    public void Start()
    {
        ownerTile = transform.parent.GetComponent<Tile>();
    }

    void OnCollisionEnter(Collision collision) //zalozenie masy dolnego poziomu na zebranie graczy z gornego
    {
        // Contacts are counted per collider pair, so a player touching two chunks of one tile adds
        // its mass twice.
        if (collision.gameObject.tag == "Player")
            ownerTile.ModifyMassAbove(collision.gameObject.GetComponent<Rigidbody>().mass); //od kola kollidera na ktorym stoi gracz
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
            ownerTile.ModifyMassAbove(-collision.gameObject.GetComponent<Rigidbody>().mass); //oddana masa po opuszczeniu kafla
    }
}
