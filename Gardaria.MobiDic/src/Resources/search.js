window.tfdSearchResultCount = 0;
window.mkSearchEngine = window.mkSearchEngine || {
    marks: [],
    current: -1,
    startSearch: function (text) {
        this.endSearch();
        var needle = text.toLowerCase();
        var walker = document.createTreeWalker(document.body, NodeFilter.SHOW_TEXT, null, false);
        var nodes = [];
        while (walker.nextNode()) {
            var parent = walker.currentNode.parentNode;
            if (parent && parent.nodeName != 'SCRIPT' && parent.nodeName != 'STYLE') nodes.push(walker.currentNode);
        }
        for (var i = 0; needle.length > 0 && i < nodes.length; i++) {
            var node = nodes[i], at;
            while (node && (at = node.nodeValue.toLowerCase().indexOf(needle)) >= 0) {
                var match = node.splitText(at);
                node = match.splitText(needle.length);
                var mark = document.createElement('span');
                mark.className = 'tfdFound';
                mark.style.backgroundColor = '#FFFF66';
                match.parentNode.replaceChild(mark, match);
                mark.appendChild(match);
                this.marks.push(mark);
            }
        }
        tfdSearchResultCount = this.marks.length;
        this.gotoNext();
        this.onResult();
    },
    onResult: function () { %find_in_page_callback% },
    show: function (index) {
        if (this.marks.length == 0) return;
        if (this.current >= 0) this.marks[this.current].style.backgroundColor = '#FFFF66';
        this.current = (index + this.marks.length) % this.marks.length;
        this.marks[this.current].style.backgroundColor = '#FF9632';
        this.marks[this.current].scrollIntoView();
    },
    gotoNext: function () { this.show(this.current + 1); },
    gotoPrev: function () { this.show(this.current - 1); },
    endSearch: function () {
        for (var i = 0; i < this.marks.length; i++) {
            var mark = this.marks[i], parent = mark.parentNode;
            if (!parent) continue;
            while (mark.firstChild) parent.insertBefore(mark.firstChild, mark);
            parent.removeChild(mark);
            parent.normalize();
        }
        this.marks = [];
        this.current = -1;
        tfdSearchResultCount = 0;
    }
};
