using System.Collections.Generic;

/// <summary>
/// Shows queued dialogs one at a time; each dialog's dismissal opens the next, and dismissing the
/// last fires OnChainFinished.
/// </summary>
public class DismissableDialogChain
{
	public System.Action OnChainFinished = () => {};

	private List<DismissableDialogChain.ChainEntry> dialogChain = new List<ChainEntry>();

	public void AddDialog(DismissableDialog dialog, System.Action onOpen)
	{
		ChainEntry entry = new ChainEntry();
		entry.Dialog = dialog;
		entry.OnOpen = onOpen;

		dialogChain.Add(entry);
	}

	/// <summary>
	/// The chain must hold at least one entry, since dialogChain[0] is read unguarded. Entries are
	/// consumed, so a second call needs new AddDialog calls.
	/// </summary>
	public void DisplayDialogChain()
	{
		//Cant declare anonymous functions recursively in C#
		System.Action displayNextDialog = () => {};

		displayNextDialog = () =>
		{
			//If there are more than one, open the first dialog and continue displaying the dialogs
			if (dialogChain.Count > 1)
			{
				// The entry is removed right after it opens, so the dismiss callback finds the
				// next one at index 0.
				dialogChain[0].DisplayDialog(()=> {displayNextDialog();});
				dialogChain.RemoveAt(0);
				
			}
			//Else, open the last dialog and finish the chain
			else
			{
				dialogChain[0].DisplayDialog(()=> {OnChainFinished();});
				dialogChain.RemoveAt(0);
			}
		};

		displayNextDialog();
	}

	private class ChainEntry
	{
		public DismissableDialog Dialog;
		public System.Action OnOpen;

		public void DisplayDialog(System.Action onDismiss)
		{
			// Overwrites any earlier dismiss handler on the dialog, so one dialog must not sit in
			// two chains at once.
			Dialog.OnDismiss = onDismiss;
			Dialog.gameObject.SetActive(true);
			
			OnOpen();
		}
	}

}
