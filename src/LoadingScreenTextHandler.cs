/*
 * Cycles the loading label through entries picked by GetRandom. It makes three swaps 0.04 s apart,
 * then pauses 0.7 s, and repeats for as long as the coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using TMPro;
using UnityEngine;

public class LoadingScreenTextHandler : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI loadingText;
    [SerializeField] private List<string> loadingTexts;

    private IEnumerator HandleTexts()
    {
        while (true)
        {
            for (var _i = 0; _i < 3; _i++)
            {
                loadingText.text = loadingTexts.GetRandom();
                yield return new WaitForSeconds(0.04f);
            }

            yield return new WaitForSeconds(0.7f);
            yield return null;
        }
    }

    private void Start()
    {
        StartCoroutine(HandleTexts());
    }

    private void Update()
    {
    }
}
