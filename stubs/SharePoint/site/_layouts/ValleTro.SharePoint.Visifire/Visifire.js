// Stand-in for the Visifire Silverlight renderer: writes the chart's data points, label and value, as a list.
function Visifire(xap, id, width, height) {
    this.id = id;
}

Visifire.prototype.setDataXml = function (dataXml) {
    this.dataXml = dataXml;
};

Visifire.prototype.render = function (divId) {
    var doc = new DOMParser().parseFromString(this.dataXml, 'text/xml');
    var points = doc.getElementsByTagNameNS('*', 'DataPoint');
    var list = document.createElement('ul');
    list.id = this.id;
    for (var i = 0; i < points.length; i++) {
        var item = document.createElement('li');
        item.textContent = points[i].getAttribute('AxisXLabel') + ': ' + points[i].getAttribute('YValue');
        list.appendChild(item);
    }
    document.getElementById(divId).appendChild(list);
};
