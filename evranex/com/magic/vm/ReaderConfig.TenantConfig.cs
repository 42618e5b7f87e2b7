namespace evranex.com.magic.vm {
    
    
    public partial class ReaderConfig {
        private object GetTenantConfig(dynamic objDynamic) {
            object findConfig = null;
            foreach (var item in objDynamic) {
                findConfig = item[config.Config.Tenant];
                if (findConfig != null) {
                    break;
                }
            }

            if (findConfig == null) {
                foreach (var item in objDynamic) {
                    findConfig = item["default"];
                    if (findConfig != null) {
                        break;
                    }
                }
            }

            return findConfig;
        }

    }
}
