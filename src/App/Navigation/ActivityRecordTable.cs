/*
 * Splits lecture items into schedulable portions measured in slots. Each ActivityAllocator
 * estimates a slot capacity for one LectureEntry from its kind and size, and uses Fraction to
 * track how much of the item has been handed out; Allocate cuts the next portion as a ResumeInfo
 * and moves Fraction forward. ActivityQueue holds one allocator per entry of a folder and hands
 * out portions in order until a budget or cap is reached. It then drops the allocators whose item
 * is fully allocated.
 */
using App;
using AiChat;
using Admissions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Navigation
{
    internal class ActivityAllocator
    {
        private const int TextUnitsPerSlot = 250;
        private const float SlotsPerCard = 0.5f;
        public const int MinimumSlots = 2;
        public const int SecondsPerMinute = 60;
        private LectureEntry item;
        private float fraction;
        private int capacity;

        public LectureEntry Item
        {
            get => item;
            set => item = value;
        }
        public float Fraction
        {
            get => fraction;
            set => fraction = value;
        }

        public ActivityAllocator(LectureEntry entry)
        {
            Item = entry;
            capacity = ComputeCapacity();
        }

        public int Capacity() => capacity;
        public bool IsFinished() => Fraction == 1f;
        /// <summary>
        /// Returns the slots not yet handed out: capacity 100 with Fraction 0.5 gives 50.
        /// Convert.ToInt32 rounds to the nearest value rather than truncating.
        /// </summary>
        public int UsedSlots() => Convert.ToInt32((1f - Fraction) * capacity);

        public ResumeInfo Allocate(int available, int limit)
        {
            // target is capped by max(60, limit) and by available, with a floor of 2: available 50
            // with limit 40 gives max(2, min(60, 50)) = 50.
            int target = Math.Max(2, Math.Min(Math.Max(60, limit), available));
            int remaining = UsedSlots();
            int difference = Math.Abs(remaining - target);
            ResumeInfo record = new ResumeInfo();
            record.MaterialCode = Item.Identifier();
            record.StartFraction = Fraction;
            record.Name = Item.Folder.GetName();
            record.Title = Item.FlatName();
            // Takes the whole remainder in four cases: it is within 2 slots of target, it is
            // smaller than target, its distance from target is below both available and 30, or the
            // item is a test. Tests are therefore never split, and Quantity can exceed target.
            if (difference <= 2 || remaining < target || ((difference < available && difference < 30) || Item.IsTestKind()))
            {
                record.EndFraction = 1f;
                record.Quantity = remaining;
                Fraction = 1f;
            }
            else
            {
                // Otherwise moves Fraction forward by target slots. With capacity 100, remaining
                // 100 and target 50, Fraction becomes (100 - 50)/100 = 0.5, and the next call sees
                // 50 remaining.
                Fraction = (capacity - (remaining - target) * 1f) / capacity;
                record.EndFraction = Fraction;
                record.Quantity = target;
            }
            return record;
        }

        /// <summary>
        /// Upper-cases the folder name, then returns 4 for an exact match in the list or for a name
        /// containing the xgh text, and 3 otherwise. ComputeCapacity uses the result as slots per
        /// PDF page.
        /// </summary>
        public static int GetSlotWeight(string name)
        {
            name = name.ToUpper();
            List<string> heavyNames = new List<string>
            {
                StringTable.xgb(),
                StringTable.xgc(),
                StringTable.xgd(),
                StringTable.xge(),
                StringTable.xgf(),
                StringTable.xgg()
            };
            if (heavyNames.Contains(name))
            {
                return 4;
            }
            if (name.Contains(StringTable.xgh()))
            {
                return 4;
            }
            return 3;
        }

        /// <summary>
        /// Estimates slots from the item. A 3600-second test gives 3600*2/60 = 120, a 10-page PDF
        /// in a weight-3 folder gives 30, and a 10240-byte text or HTML file gives
        /// 10240*200/1024/250 = 8. Every result is raised to at least 2.
        /// </summary>
        private int ComputeCapacity()
        {
            int slots = 1;
            if (Item.IsTestKind())
            {
                slots = Item.Test.Duration * 2 / 60;
            }
            else if (Item.IsFileKind())
            {
                if (Item.File.IsPDF())
                {
                    slots = Item.File.PageCount * GetSlotWeight(Item.Folder.GetName());
                }
                else if (Item.File.IsAudio())
                {
                    slots = Convert.ToInt32(Item.File.Duration * 1.5 / 60.0);
                }
                else if (Item.File.IsVideo())
                {
                    slots = Convert.ToInt32(Item.File.Duration * 2.0 / 60.0);
                }
                else if (Item.File.IsHTML() || Item.File.IsText())
                {
                    slots = (int)(Item.File.FileSize * 200 / 1024) / 250;
                }
                else
                {
                    slots = 2;
                }
            }
            else if (Item.IsFlashcardKind())
            {
                slots = Math.Max(1, Convert.ToInt32(Item.Labels.Count * 0.5f));
            }
            slots = Math.Max(2, slots);
            return slots;
        }
    }

    internal class ActivityQueue
    {
        private LectureFolder source;

        public LectureFolder Source
        {
            get => source;
            set => source = value;
        }

        public readonly List<ActivityAllocator> allocations = new List<ActivityAllocator>();

        public ActivityQueue(LectureFolder folder)
        {
            Source = folder;
            // Adds one allocator per entry, in the order ForEach supplies them.
            folder.ForEach(Enqueue);
        }

        public int TotalCapacity()
        {
            int total = 0;
            foreach (ActivityAllocator allocator in allocations)
            {
                total += allocator.Capacity();
            }
            return total;
        }

        public int TotalUsed()
        {
            int total = 0;
            foreach (ActivityAllocator allocator in allocations)
            {
                total += allocator.UsedSlots();
            }
            return total;
        }

        public bool IsEmpty() => allocations.Count == 0;

        /// <summary>
        /// Visits allocators in queue order, each at most once per call, and passes the shrinking
        /// available count to Allocate. After each record it stops if the total taken has reached
        /// max(60, limit) or the starting available, or, when allowPartial is false, if fewer than
        /// minimumRemaining slots would be left. A zero available returns an empty list without
        /// touching any allocator.
        /// </summary>
        public List<ResumeInfo> TakeSlots(int available, int limit, bool allowPartial, int minimumRemaining)
        {
            List<ResumeInfo> records = new List<ResumeInfo>();
            if (available == 0)
            {
                return records;
            }
            List<ActivityAllocator> finished = new List<ActivityAllocator>();
            int maximum = Math.Max(60, limit);
            int taken = 0;
            int budget = available;
            foreach (ActivityAllocator allocator in allocations)
            {
                ResumeInfo record = allocator.Allocate(available, limit);
                taken += record.Quantity;
                records.Add(record);
                if (allocator.IsFinished())
                {
                    finished.Add(allocator);
                }
                if (taken >= maximum)
                {
                    break;
                }
                if (taken >= budget)
                {
                    break;
                }
                int left = budget - taken;
                if (!allowPartial && left < minimumRemaining)
                {
                    break;
                }
                available -= record.Quantity;
            }
            // Finished allocators are removed after the loop, because removing from a List inside
            // its own foreach throws InvalidOperationException.
            foreach (ActivityAllocator allocator in finished)
            {
                allocations.Remove(allocator);
            }
            return records;
        }

        private void Enqueue(LectureEntry entry) => allocations.Add(new ActivityAllocator(entry));
    }
}
