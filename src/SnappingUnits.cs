using UnityEngine;

/// <summary>
/// One block of the block puzzle: dragged with the mouse it follows the pointer aligned to its grid,
/// holds still while its IntersectionTrigger reports another block, and on release asks its parent's
/// CorrectValueScript whether the puzzle is solved.
/// </summary>
public class SnappingUnits : MonoBehaviour
{
    // 並べる盤
    [SerializeField]
    private GFGrid grid;
    // 正解の位置 (親から見た位置)
    [SerializeField]
    private float correct_x;
    [SerializeField]
    private float correct_y;

    private bool isIntersecting;
    // 他のブロックと重なっていなかった最後の位置
    private Vector3 free_position;

    void Start()
    {
        free_position = transform.position;
        GetComponentInChildren<IntersectionTrigger>().SetSnappingScript(this);
    }

    void OnMouseDown()
    {
        free_position = transform.position;
    }

    void OnMouseDrag()
    {
        // 重なっている間は動かない (重なる前の位置に戻す)
        if (isIntersecting)
        {
            transform.position = free_position;
            return;
        }
        free_position = transform.position;

        // ポインタの先の盤の面の点
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 normal = grid.transform.forward;
        float t = Vector3.Dot(grid.transform.position - ray.origin, normal) / Vector3.Dot(ray.direction, normal);
        transform.position = grid.AlignVector3(ray.origin + ray.direction * t, transform.lossyScale);
    }

    void OnMouseUp()
    {
        transform.parent.GetComponent<CorrectValueScript>().CheckCorrect();
    }

    public void SetIntersecting(bool flg)
    {
        isIntersecting = flg;
    }

    public bool IsCollectPosition()
    {
        return Mathf.Abs(transform.localPosition.x - correct_x) < 0.01f && Mathf.Abs(transform.localPosition.y - correct_y) < 0.01f;
    }
}
