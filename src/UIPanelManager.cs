/*
 * Keeps a stack of shown panels; Show can first pop and hide panels from the top, then pushes and
 * shows the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour {
	
	List<UIPanel> _panelStack = new List<UIPanel>();

	public UIPanelManager() {
	}

	public void Show(UIPanel panel, int popPanel = 0) {
		if (popPanel != 0) {

			// A negative count pops everything; Show(D, 2) on [A, B, C] hides C then B and leaves
			// [A, D].
			if (popPanel < 0) popPanel = _panelStack.Count;

			UIPanel p = null;

			// Hide the currnet
			// panel and pop off the
			// stack
			for (var x = 0; x < popPanel; x ++) {
				if (_panelStack.Count == 0) break;

				p = _panelStack[_panelStack.Count-1];
				_panelStack.RemoveAt(_panelStack.Count-1);

	            p.Hide();
			}
		}

		_panelStack.Add(panel);
        panel.Show();
	}

	public void Hide(UIPanel panel) {

	}
}
