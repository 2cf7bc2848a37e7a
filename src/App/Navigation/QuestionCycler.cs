/*
 * Steps through a fixed list of questions by position, using an order array rebuilt by ResetOrder;
 * Next wraps to position 0 after the last question, and step counts every question shown, starting
 * at 1.
 */
using App.Controls;
using System;
using System.Collections.Generic;

namespace App.Navigation
{
	internal class QuestionCycler
	{
		private List<Question> questions;

		private int position;

		private int[] order;

		private int step;

		[System.Runtime.CompilerServices.SpecialName]
		public int GetStep()
		{
			return this.step;
		}

		public QuestionCycler(List<Question> questions)
		{
			this.questions = questions;
			this.ResetOrder();
			this.step = 1;
		}

		private void ResetOrder()
		{
			this.order = EnumerableExtensions.Range(this.questions.Count - 1, 0);
			this.position = 0;
		}

		public Question Current()
		{
			return this.questions[this.order[this.position]];
		}

		public Question Next()
		{
			// At the last index the order is rebuilt and position restarts at 0, so with three
			// questions the positions run 0, 1, 2, 0.
			if (this.position == this.questions.Count - 1)
			{
				this.ResetOrder();
			}
			else
			{
				this.position++;
			}
			this.step++;
			return this.questions[this.order[this.position]];
		}
	}
}
