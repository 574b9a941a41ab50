using System.Collections;
using UnityEngine;

/// <summary>
/// The contract board's mask, grown in when the board fills.
/// </summary>
public class MenuMaskTransformer : MonoBehaviour
{
    public float Duration = 0.3f;

    public IEnumerator AnimEnable()
    {
        for (float t = 0; t < 1; t += Time.deltaTime / Duration)
        {
            transform.localScale = new Vector3(t, t, 1);
            yield return null;
        }
        transform.localScale = new Vector3(1, 1, 1);
    }
}
