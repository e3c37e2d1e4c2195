/*
 * Marks a spawn point for a team and exposes its inner and outer action radii, which are drawn in
 * the scene view as wire spheres in the team colour.
 */
using UnityEngine;

public class TeamSpawn : MonoBehaviour
{
    [SerializeField]
    private Enums.TeamColors _team;
    public Enums.TeamColors Team
    {
        get { return _team; }
    }
    
    [SerializeField]
    private float _minActionRange = 5;
    public float MinActionRange
    {
        get { return _minActionRange; }
    }
    
    [SerializeField]
    private float _maxActionRange = 10;
    public float MaxActionRange
    {
        get { return _maxActionRange; }
    }
    
    public void OnDrawGizmos()
    {
        // The facing ray is drawn before the colour is chosen, so it uses whatever Gizmos colour
        // was set before this call.
        Gizmos.DrawRay(transform.position, transform.forward);

        switch (_team)
        {
            case Enums.TeamColors.Blue:
                Gizmos.color = Color.blue;
                break;
            case Enums.TeamColors.Red:
                Gizmos.color = Color.red;
                break;
            default:
                Gizmos.color = Color.gray;
                break;
        }

        Gizmos.DrawWireSphere(transform.position, _minActionRange);
        // Multiplying a Color by 0.6 scales alpha as well as RGB, so the outer sphere is both
        // darker and more transparent.
        Gizmos.color *= 0.6f;
        Gizmos.DrawWireSphere(transform.position, _maxActionRange);
    }
}
