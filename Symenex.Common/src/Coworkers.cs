/*
 * Runs a pool of Coworker<T> workers that all share one CoworkerItems<T> instance, Items. A
 * constructor builds the pool once: a factory delegate makes each worker, which is given Items and
 * an optional per-item method, added to Workers and started. CancelAsync, Join and Stop act on
 * every non-null worker in turn. Count adds the items held in Items to the number of workers
 * reporting IsBusy.
 */
using System.Collections.Generic;

namespace Symenex.Common
{
    public class Coworkers<T>
    {
        public readonly CoworkerItems<T> Items = new CoworkerItems<T>();
        public readonly List<Coworker<T>> Workers = new List<Coworker<T>>();

        public Coworkers(
            Coworker<T>.DoWorkMethodDelegate methodToCallToWorkOnAnItem,
            int numberOfWorkers = 0)
        {
            Initialize(Coworker<T>.Create, methodToCallToWorkOnAnItem, numberOfWorkers);
        }

        public Coworkers(
            Coworker<T>.CreateWorkerDelegate createNewWorker,
            int numberOfWorkers = 0)
        {
            Initialize(createNewWorker, null, numberOfWorkers);
        }

        public Coworkers(
            Coworker<T>.CreateWorkerDelegate createNewWorker,
            Coworker<T>.DoWorkMethodDelegate methodToCallToWorkOnAnItem,
            int numberOfWorkers = 0)
        {
            Initialize(createNewWorker, methodToCallToWorkOnAnItem, numberOfWorkers);
        }

        private void Initialize(
            Coworker<T>.CreateWorkerDelegate createNewWorker,
            Coworker<T>.DoWorkMethodDelegate methodToCallToWorkOnAnItem,
            int numberOfWorkers)
        {
            // With a null factory no worker is made, so Workers stays empty and the other members
            // have nothing to act on.
            if (createNewWorker != null)
            {
                if (numberOfWorkers < 1)
                    numberOfWorkers = SystemHelper.GetConservativeNumberOfThreads(true);

                // The do-while makes at least one worker even if the fallback count is below 1. A
                // request of 3 makes three workers, and 0 becomes whatever
                // GetConservativeNumberOfThreads(true) returns.
                do
                {
                    var worker = createNewWorker();
                    worker.Initialize(Items, methodToCallToWorkOnAnItem);
                    Workers.Add(worker);
                    worker.Start();
                    numberOfWorkers--;
                } while (numberOfWorkers > 0);
            }
        }

        public void CancelAsync()
        {
            foreach (var worker in Workers)
            {
                if (worker != null)
                    worker.CancelAsync();
            }
        }

        public void Join(int millisecondsTimeout)
        {
            foreach (var worker in Workers)
            {
                if (worker != null)
                    worker.Join(millisecondsTimeout);
            }
        }

        public void Stop(int millisecondsTimeout)
        {
            // Every worker is told to cancel before any is joined, so they can wind down together;
            // each worker's Join gets the full timeout in turn rather than a share of it.
            CancelAsync();
            Join(millisecondsTimeout);
        }

        public int Count
        {
            get
            {
                // Items still held plus busy workers: 5 held and 2 busy gives 7.
                var count = Items.Count;

                foreach (var worker in Workers)
                {
                    if (worker != null && worker.IsBusy)
                        count++;
                }

                return count;
            }
        }
    }
}
