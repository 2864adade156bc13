/*
 * Mirrors another ISelection in both directions: changes to the target are copied into this
 * selection, and this selection's own changes are pushed back to the target. The synchronizing
 * flag stops each copy from echoing back while it runs.
 */
using System;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Selection that keeps itself in step with a linked target selection.
	/// </summary>
	public class SelectionLink : Selection
	{
		#region Constructors

		public SelectionLink() : base()
		{
			// Listens to its own SelectionChanged so that every local change is forwarded to the
			// target.
			base.SelectionChanged += new EventHandler(OnSelectionChanged);
		}

		#endregion

		#region Properties
		public ISelection LinkTarget
		{
			get
			{
				return linkTarget;
			}
			set
			{
				// Detaches from the old target, attaches to the new one, then pulls in the new
				// target's state. A null target clears this selection.
				if (linkTarget != value)
				{
					if (linkTarget != null)
					{
						// A new delegate for the same instance and method compares equal to the
						// earlier one, so this removes the existing subscription.
						linkTarget.SelectionChanged -= new EventHandler(OnTargetSelectionChanged);
					}

					linkTarget = value;
					
					if (linkTarget != null)
					{
						linkTarget.SelectionChanged += new EventHandler(OnTargetSelectionChanged); 
					}

					SynchronizeState();
				}
			}
		}

		#endregion

		#region Event Handlers

		private void SynchronizeState()
		{
			if (!synchronizing)
			{
				// While the flag is set, the SelectionChanged raised by these local edits reaches
				// SynchronizeLinkTargetState, which returns at once.
				synchronizing = true;

				if (linkTarget == null)
				{
					InternalClear();
					Clear();
				}
				else
				{
					AllowMultipleSelection = linkTarget.AllowMultipleSelection;

					if (AllowMultipleSelection)
					{
						ExclusiveSelectRange(linkTarget);
					}
					else if (linkTarget.Count > 0)
					{
						// In single mode, the first item the target enumerates is taken.
						object selectable = null;
						foreach (object tmp in linkTarget)
						{
							selectable = tmp;
							break;
						}

						ExclusiveSelect(selectable);
					}
					else 
					{
						DeselectAll();
					}
				}

				synchronizing = false;
			}
		}

		private void SynchronizeLinkTargetState()
		{
			if (!synchronizing)
			{
				synchronizing = true;

				if (linkTarget != null)
				{
					linkTarget.AllowMultipleSelection = AllowMultipleSelection;

					if (AllowMultipleSelection)
					{
						linkTarget.ExclusiveSelectRange(this);
					}
					else if (Count > 0)
					{
						linkTarget.ExclusiveSelect(InnerList[0]);
					}
					else 
					{
						linkTarget.DeselectAll();
					}
				}

				synchronizing = false;
			}
		}

		private void OnTargetSelectionChanged(object sender, EventArgs args)
		{
			SynchronizeState();
		}

		private void OnSelectionChanged(object sender, EventArgs args)
		{
			SynchronizeLinkTargetState();
		}
		#endregion

		#region Fields
		private ISelection linkTarget;
		private bool synchronizing = false;
		#endregion
	}
}
