/*
 * Gets the sibling Scenario at start and, beginning one frame later, calls SetupScenario each
 * frame until it returns true; by default that starts the scenario.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioHelper : MonoBehaviour
{
	protected Scenario scenario;

    protected virtual void Start()
    {
		scenario = GetComponent<Scenario>();
		StartCoroutine(SetupCoroutine());
    }

    private void Update()
    {
        
    }

	private IEnumerator SetupCoroutine()
	{
		do
		{
			yield return null;
		} while (!SetupScenario());
	}

	protected virtual bool SetupScenario()
	{
		scenario.StartScenario();
		return true;
	}
}
