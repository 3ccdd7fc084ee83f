/*
 * Subscribes and unsubscribes handlers for a long series of NodeTree events, each kept in its own
 * EventHandler field of the control. Every add and remove accessor uses the same lock-free
 * pattern. It reads the field, builds a new combined or reduced delegate from that snapshot, and
 * publishes it with Interlocked.CompareExchange only if the field still holds the snapshot,
 * retrying otherwise. Because delegates are immutable, whoever copies one of these fields gets a
 * complete invocation list, never one caught mid-change. The Category attribute groups all of
 * these events under one heading in the designer's property grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ui.Controls
{
	internal partial class NodeTree : Control
	{
		/// <summary>
		/// PropertyChanged012 keeps its subscribers in me. The field is null while nobody is
		/// subscribed and otherwise holds one delegate whose invocation list has the handlers in
		/// the order they were added.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged012 {
			// Adding runs as a compare-and-swap loop instead of taking a lock. Two threads
			// subscribing at the same moment therefore cannot overwrite each other's handler; the
			// loser just goes round again.
			add {
				// This snapshot may already be stale when the exchange runs; the loop condition
				// detects that and retries.
				EventHandler handler = me;
				EventHandler newHandler;
				do {
					// newHandler keeps the exact reference the new list is built from, so the
					// exchange can check that the field has not moved since.
					newHandler = handler;
					// Combine returns a new delegate with value appended and leaves newHandler
					// untouched. For example, [A] plus B gives [A, B]. If newHandler is null, the
					// result is value itself. If value is null, the result is newHandler, so
					// adding null changes nothing.
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					// CompareExchange stores newEventHandler in me only if me is still the same
					// reference as newHandler, and it returns what me held before the call.
					// Example: thread 1 reads [A] and builds [A, B]; thread 2 meanwhile stores [A,
					// C]. Thread 1 gets [A, C] back, which is not [A], so it loops, takes [A, C]
					// as its new snapshot and stores [A, C, B].
					handler = System.Threading.Interlocked.CompareExchange(ref me, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			// Removal uses the same retry loop, so unsubscribing on one thread while another
			// thread subscribes keeps both changes.
			remove {
				EventHandler handler = me;
				EventHandler newHandler;
				do {
					newHandler = handler;
					// Remove deletes the last occurrence of value and returns a new delegate; for
					// example, [A, B, A] minus A gives [A, B]. If value is null or not in the
					// list, the same reference comes back and the exchange succeeds at once with
					// nothing changed. Removing the only handler gives null.
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					// The loop test casts both sides to object so it compares references. Delegate
					// == compares invocation lists by value, so it could end the loop after a lost
					// race whenever another thread had stored an equal but different list,
					// dropping this change.
					handler = System.Threading.Interlocked.CompareExchange(ref me, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged022 works the same way over mf. Combine does not check for duplicates, so
		/// adding A twice leaves [A, A], and A runs twice per invocation.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged022 {
			add {
				EventHandler handler = mf;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mf, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			// Removing A once from [A, A] in mf leaves [A]; emptying the field takes a second
			// removal.
			remove {
				EventHandler handler = mf;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mf, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged032 stores its handlers in mg. Each retry rebuilds the delegate from the
		/// newest snapshot, and the loop ends only once an exchange actually succeeds.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged032 {
			add {
				EventHandler handler = mg;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					// When this exchange fails, the newEventHandler just built has not been stored
					// anywhere and is simply dropped.
					handler = System.Threading.Interlocked.CompareExchange(ref mg, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mg;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mg, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged042 keeps its list in mh. These accessors write mh only through
		/// CompareExchange, so each change replaces the whole list in a single reference store.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged042 {
			add {
				EventHandler handler = mh;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mh, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			// Removing from an mh that is null goes as follows: Delegate.Remove(null, value)
			// returns null, exchanging null for null succeeds, and the loop ends on its first
			// pass.
			remove {
				EventHandler handler = mh;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mh, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged052 uses mi. Combine appends, so handlers added first come first in the
		/// invocation list and run first when the delegate is invoked.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged052 {
			add {
				EventHandler handler = mi;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mi, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			// Remove matches delegates by target and method rather than by object identity. A new
			// delegate for the same method on the same object therefore removes an earlier
			// subscription.
			remove {
				EventHandler handler = mi;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mi, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged062 uses mj. When mj is null, the first add stores value itself, so a
		/// lone subscriber is held without a combined list.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged062 {
			add {
				EventHandler handler = mj;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mj, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			// If mj holds [A, B] and B is removed, Remove returns a delegate equal to A alone.
			remove {
				EventHandler handler = mj;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mj, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged072 uses mk. value may itself be multicast, and Remove deletes it only
		/// where its whole list appears in order. For example, [A, B, C] minus [B, C] gives [A],
		/// but [B, A, C] minus [B, C] is returned unchanged.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged072 {
			add {
				EventHandler handler = mk;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mk, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mk;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mk, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged082 uses ml. Contention example on removal: thread 1 removes A from [A,
		/// B] and builds [B] while thread 2 stores [A, B, C]. Thread 1's exchange returns [A, B,
		/// C], so it retries and stores [B, C].
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged082 {
			add {
				EventHandler handler = ml;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ml, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = ml;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ml, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged092 uses mm. The stored delegate is replaced, never changed in place. A
		/// copy of mm taken before a removal still contains the removed handler.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged092 {
			add {
				EventHandler handler = mm;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mm, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mm;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mm, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged102 uses mn. Combining flattens lists: [A, B] plus a multicast [C, D]
		/// gives [A, B, C, D], not a nested entry.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged102 {
			add {
				EventHandler handler = mn;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mn, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mn;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mn, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged112 uses mo. Both operands are EventHandler, so Combine's mismatched-type
		/// ArgumentException cannot arise, and the cast to EventHandler always holds.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged112 {
			add {
				EventHandler handler = mo;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mo, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mo;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mo, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged122 uses mp. Because the accessors are written out, code outside the
		/// class can only use += and -= on this event; it cannot assign or invoke mp.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged122 {
			add {
				EventHandler handler = mp;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mp, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mp;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mp, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged132 uses mq. No lock is taken, so a thread subscribing here never waits
		/// on another thread; at worst it repeats the loop while others keep winning.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged132 {
			add {
				EventHandler handler = mq;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mq, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mq;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mq, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged142 uses mr. With three threads adding B, C and D to [A] at once, exactly
		/// one exchange succeeds per round. The others retry from the list just published, and all
		/// three handlers end up stored in whatever order the exchanges succeed.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged142 {
			add {
				EventHandler handler = mr;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mr, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mr;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mr, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged152 uses ms. Adding a handler and then removing it restores an equal list
		/// in ms, but not necessarily the same reference as before.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged152 {
			add {
				EventHandler handler = ms;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ms, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = ms;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ms, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged162 uses mt. A handler must be removed with a delegate for the same
		/// method and target it was added with; otherwise Remove returns the list unchanged.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged162 {
			add {
				EventHandler handler = mt;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mt, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mt;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mt, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged172 uses mu. Removing the middle of [A, B, C] leaves [A, C], with the
		/// other handlers keeping their relative order.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged172 {
			add {
				EventHandler handler = mu;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mu, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mu;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mu, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged182 uses mv. Each event has its own field, so traffic on other events
		/// never makes this loop retry.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged182 {
			add {
				EventHandler handler = mv;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mv, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mv;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mv, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged19 uses mw and follows the same add and remove loops as every other event
		/// here.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged19 {
			add {
				EventHandler handler = mw;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mw, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mw;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mw, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged20 uses mx. Two threads adding the same delegate at once both succeed in
		/// turn, leaving it in the list twice.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged20 {
			add {
				EventHandler handler = mx;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mx, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mx;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mx, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged212 uses my. The loop ends exactly when the value CompareExchange returns
		/// is the snapshot, which is the case where the write took place.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged212 {
			add {
				EventHandler handler = my;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref my, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = my;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref my, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged222 uses mz. Subscribing null is a no-op: Combine returns the snapshot,
		/// and exchanging it for itself succeeds on the first pass.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged222 {
			add {
				EventHandler handler = mz;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mz, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = mz;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref mz, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged23 uses na. Removing every handler one by one ends with na null again,
		/// the same state as before any subscription.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged23 {
			add {
				EventHandler handler = na;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref na, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = na;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref na, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged242 uses nb. The Category attribute is design-time metadata; it changes
		/// grouping in the property grid, not how the accessors behave.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged242 {
			add {
				EventHandler handler = nb;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nb, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nb;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nb, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged252 uses nc. Removing a whole list equal to nc's current list returns
		/// null and clears the field.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged252 {
			add {
				EventHandler handler = nc;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nc, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nc;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nc, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged262 uses nd. A removal that finds nothing still performs one exchange,
		/// which succeeds because the reference is unchanged.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged262 {
			add {
				EventHandler handler = nd;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nd, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nd;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nd, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged272 uses ne. Subscription order is kept, so [A] plus B, then minus A,
		/// then plus A gives [B, A].
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged272 {
			add {
				EventHandler handler = ne;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ne, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = ne;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ne, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged282 uses nf. Handlers added through a multicast value keep their internal
		/// order when appended.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged282 {
			add {
				EventHandler handler = nf;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nf, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nf;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nf, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged292 uses ng. Each pass reads nothing but the snapshot and value, so a
		/// retry cannot mix two different versions of ng.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged292 {
			add {
				EventHandler handler = ng;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ng, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = ng;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ng, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged302 uses nh. An unsubscribe for a handler never added returns nh
		/// unchanged and leaves the other subscribers alone.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged302 {
			add {
				EventHandler handler = nh;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nh, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nh;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nh, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged312 uses ni. Removing one of two equal handlers in [A, B, A] takes the
		/// later one, giving [A, B].
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged312 {
			add {
				EventHandler handler = ni;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ni, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = ni;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref ni, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged322 uses nj. A subscriber stays in nj until a matching removal, so the
		/// list keeps each handler's target object reachable until then.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged322 {
			add {
				EventHandler handler = nj;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nj, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nj;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nj, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged332 uses nk. Concurrent removals of A and B from [A, B, C] both apply
		/// after any retries, leaving [C].
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged332 {
			add {
				EventHandler handler = nk;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nk, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nk;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nk, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged342 uses nl. An add racing with a removal of the last handler ends as
		/// [value] or as the removal of the newer list, depending on which exchange succeeds first.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged342 {
			add {
				EventHandler handler = nl;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nl, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nl;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nl, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged352 uses nm. The accessors never invoke handlers; they only rebuild and
		/// publish the list.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged352 {
			add {
				EventHandler handler = nm;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nm, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nm;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nm, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged362 uses nn, and its removal returns nn to null once the last handler has
		/// gone.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged362 {
			add {
				EventHandler handler = nn;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nn, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = nn;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref nn, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}

		/// <summary>
		/// PropertyChanged372 uses no, the final field in this series. Its add and remove loops
		/// work like every other pair in this class.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged372 {
			add {
				EventHandler handler = no;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref no, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
			remove {
				EventHandler handler = no;
				EventHandler newHandler;
				do {
					newHandler = handler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(newHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref no, newEventHandler, newHandler);
				} while ((object)handler != (object)newHandler);
			}
		}
	}
}
