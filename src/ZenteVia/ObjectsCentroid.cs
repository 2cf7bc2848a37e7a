/*
 * Keeps a two-step history: SetCurrent moves the current object into previousObject before storing
 * the new one, so the previous object trails by one call.
 */
namespace ZenteVia
{
    public class ObjectsCentroid
    {
        public object previousObject;
        public object currentObject;

        public ObjectsCentroid()
        {

        }

        public void MakeCurrentPrevious()
        {
            this.previousObject = this.currentObject;
        }

        public void SetCurrent(object obj)
        {
            this.MakeCurrentPrevious();
            this.currentObject = obj;
        }
    }
}
