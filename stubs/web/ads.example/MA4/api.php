{"ADS_APP":[{"app_version":"14","app_description":"Version 14 is out: new mug models."}]}
