using System;

namespace RMUtil.DTO
{
    /// <summary>
    /// Outcome of one item: its id, whether it succeeded and a message.
    /// </summary>
    [Serializable]
    public class ItemResult
    {
        public String Id { get; set; }
        public Boolean Result { get; set; }
        public String Message { get; set; }

        public ItemResult()
        {
        }

        public ItemResult(String Id, Boolean Result)
        {
            this.Id = Id;
            this.Result = Result;
        }
    }
}
