using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using System.Windows;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Audio product viewmodel class
    /// </summary>
    public class AudioProductViewModel : ProductViewModel
    {
        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="objProduct"></param>
        public AudioProductViewModel(Product objProduct)
            : base(objProduct)
        {
        }
        
        /// <summary>
        /// Unzip compelete function
        /// </summary>
        protected override void OnUnzipComplete()
        {
            // Adds nothing audio-specific; unzip completion behaves exactly as in
            // ProductViewModel, and this override is where audio handling would go.
            base.OnUnzipComplete();
        }
    }
}
