/*
 * Extends the base business object with an Insert that calls BeforeInsert, inserts the wrapped
 * entity, and calls AfterInsert only when that insert succeeds; any exception becomes false.
 */
namespace JALDERO.Bussiness
{
    using JALDERO.DBModule;

    public class RuleBLL :BaseBussnies
    {
        public RuleBLL() : base()
        {

        }
        /// <summary>
        /// Only the parameterless Insert is wrapped; the update hooks are not called anywhere in
        /// this class.
        /// </summary>
        public override bool Insert()
        {
            try
            {

                BeforeInsert();
                bool rr = base.Insert();
                if (rr)
                {

                    AfterInsert();

                }
                return rr;
            }
            catch
            {
                return false;
            }
        }

        public void BeforeInsert()
        {

        }

        public void AfterInsert()
        {

        }

        public void BeforeUpdate()
        {

        }
        public void AfterUpdate()
        {

        }
        

        public RuleBLL(BaseEntity obj) : base(obj)
        {

        }
    }
}
