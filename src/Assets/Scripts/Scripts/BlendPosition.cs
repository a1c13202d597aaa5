using UnityEngine;
using System.Collections;

public static class BlendPosition {

    // Coroutine: moves a node's local position and rotation from where they are to the targets over the time
    public static IEnumerator BlendNodeToTargetLocal(Transform node, Vector3 targetLocalPosition, Quaternion targetLocalRotation, float time) {
        Vector3 startPosition = node.localPosition;
        Quaternion startRotation = node.localRotation;
        float elapsed = 0.0f;

        while (elapsed < time) {
            float t = elapsed / time;
            node.localPosition = Vector3.Lerp(startPosition, targetLocalPosition, t);
            node.localRotation = Quaternion.Slerp(startRotation, targetLocalRotation, t);

            yield return null;

            elapsed += Time.deltaTime;
        }

        node.localPosition = targetLocalPosition;
        node.localRotation = targetLocalRotation;
    }
}
